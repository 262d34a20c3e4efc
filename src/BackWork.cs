/*
 * Loads sprite-atlas JSON text resources once, at Awake, into a list of atlas records that hold
 * each frame's name, its pixel rectangle and the atlas size. SpriteSheet and SpriteSheetAnimation
 * look up rectangles and sizes by the resource name listed in atlasJSONs, so both sides must use
 * the same string.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using TGMiniJSON;

class TextureFileInfo
{
	public string m_fileName;
	public Rect m_frame;
};

class TextureAtlasInfo
{
	public string m_atlasName;
	public Vector2 m_size;
	public ArrayList m_files = new ArrayList();
};

public class BackWork : MonoBehaviour 
{
	public string[] atlasJSONs;
	private ArrayList m_atlasDatas = new ArrayList();

	void Awake()
	{
		ParseAtlasJSONs();
	}

	public void ParseAtlasJSONs()
	{
		// This guard stops repeated calls from adding every atlas a second time.
		if(m_atlasDatas.Count > 0)
			return;	
			
		for(int i = 0; i < atlasJSONs.Length; i++)
		{
			string data = string.Empty;
			TextAsset textFile = (TextAsset)Resources.Load(atlasJSONs[i], typeof(TextAsset));
			StringReader reader = new StringReader(textFile.text);
			
			if (reader == null) 
			{
				Debug.Log("puzzles.txt not found or not readable");
				return;
			}
			else 
			{
				// Lines are joined with no separator, which JSON tolerates because line breaks are
				// only whitespace.
				while(true) 
				{
					string line = reader.ReadLine();
					if(line == null)
						break;
					data+=line;
				}
			}
			
			TextureAtlasInfo atlasInfo = new TextureAtlasInfo();
			atlasInfo.m_atlasName = atlasJSONs[i];
			
			var dict = (IDictionary)Json.Deserialize(data);
			if(dict!=null)
			{
				// Expects "frames" to be an array of objects, each with a "filename" and a "frame"
				// object giving x, y, w and h in pixels, with y measured from the top as
				// SpriteSheet's flip assumes.
				IList framesList = (IList)dict["frames"];
				if(framesList!=null)
				{
					for(int j=0;j<framesList.Count; j++)
					{
						IDictionary frame = (IDictionary)framesList[j];
						TextureFileInfo newFile = new TextureFileInfo();
						newFile.m_fileName = (string)frame["filename"];
						
						IDictionary frameDict = (IDictionary)frame["frame"];
						if(frameDict!=null)
						{
							// MiniJSON returns whole numbers as long, so these casts need integer
							// values. A value such as 12.5 would come back as a double and fail
							// the cast.
							long x = (long)frameDict["x"];
							long y = (long)frameDict["y"];
							long w = (long)frameDict["w"];
							long h = (long)frameDict["h"];
							
							newFile.m_frame = new Rect(x,y,w,h);
						}
						
						atlasInfo.m_files.Add(newFile);
					}
				}
				
				IDictionary meta = (IDictionary)dict["meta"];
				if(meta!=null)
				{
					IDictionary size = (IDictionary)meta["size"];
					if(size!=null)
					{
						long w = (long)size["w"];
						long h = (long)size["h"];
						
						atlasInfo.m_size = new Vector2(w,h);
					}
				}
				
			}
			
			m_atlasDatas.Add(atlasInfo);
		}
	}
	
	public Vector2 GetMetaDataFor(string jsonFileName)
	{
		for(int i=0; i<m_atlasDatas.Count; i++)
		{
			TextureAtlasInfo atlasInfo = (TextureAtlasInfo)m_atlasDatas[i];
			if(atlasInfo.m_atlasName == jsonFileName)
			{
				return atlasInfo.m_size;
			}
		}
		
		// An unknown atlas name gives a zero size.
		return Vector2.zero;
	}

	public Rect GetRectFor(string imageFileName, string jsonFileName)
	{
		for(int i=0; i<m_atlasDatas.Count; i++)
		{
			TextureAtlasInfo atlasInfo = (TextureAtlasInfo)m_atlasDatas[i];
			if(atlasInfo.m_atlasName == jsonFileName)
			{
				for(int j=0; j<atlasInfo.m_files.Count; j++)
				{
					TextureFileInfo fileInfo = (TextureFileInfo)atlasInfo.m_files[j];
					if(fileInfo.m_fileName == imageFileName)
					{
						// The first match wins, so a duplicate file name in one atlas resolves to
						// its first frame. No match gives an all-zero rect.
						return fileInfo.m_frame;
					}
				}
			}
		}
		
		return new Rect(0,0,0,0);
	}
}
