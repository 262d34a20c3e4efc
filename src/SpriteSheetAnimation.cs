/*
 * Precomputes the texture offset and scale of each named atlas frame through BackWork. While
 * enableAnimation is set, it cycles through them by time at fps; ChangeToImageIndex jumps to one
 * frame on request. Start gives the object its own copy of material, so the later sharedMaterial
 * calls touch only this object.
 */
using UnityEngine;
using System.Collections;

public class SpriteSheetAnimation : MonoBehaviour 
{
	public Material material;
	public string atlasFilePath;
	public string[] imageFileName;
	public bool enableAnimation;
	public int fps;
	public float scaleDownFactor = 1f;

	private Vector2 offset;
	private Vector2 size;
	private Vector2 textureAtlasSize;
	private ArrayList convertedSizes = new ArrayList();
	private ArrayList convertedOffsets = new ArrayList();
	private int lastFrameIndex = -1;
	
	void Start ()
	{
		if(imageFileName.Length > 0)
		{
			Material instanceMaterial = new Material(material);
			gameObject.renderer.material = instanceMaterial;
			doWork();
		}
	}

	void Update()
	{
		if(enableAnimation)
		{
			changeToNextImage();
		}
	}

	public void doWork()
	{
		createOffsetsAndSizes();

		renderer.sharedMaterial.SetTextureOffset("_MainTex", (Vector2)convertedOffsets[0]);
		renderer.sharedMaterial.SetTextureScale ("_MainTex", (Vector2)convertedSizes[0]);
	}

	private void createOffsetsAndSizes()
	{
		BackWork bWork = GameObject.Find("BackWork").GetComponent<BackWork>();
		textureAtlasSize = bWork.GetMetaDataFor(atlasFilePath);
		Rect fileRect;
		for(int i=0; i<imageFileName.Length; i++)
		{
			fileRect = bWork.GetRectFor(imageFileName[i], atlasFilePath);
			
			offset = new Vector2(fileRect.x, fileRect.y);
			size = new Vector2 (fileRect.width, fileRect.height);
			
			// Each pass overwrites the scale, so the last listed frame sets the object's size.
			// Here x and z are scaled, not x and y as in SpriteSheet.
			transform.localScale = new Vector3(size.x/(scaleDownFactor*100f), transform.localScale.y, size.y/(scaleDownFactor*100f));
			
			Vector2 convertedSize = new Vector2(size.x/textureAtlasSize.x, size.y/textureAtlasSize.y);
			Vector2 convertedOffset = new Vector2(offset.x/textureAtlasSize.x, 1.0f-offset.y/textureAtlasSize.y - convertedSize.y);

			convertedSizes.Add(convertedSize);
			convertedOffsets.Add(convertedOffset);
		}
	}

	private void changeToNextImage()
	{
		// The frame follows elapsed game time, not a per-object counter. At fps 10 and 2.35
		// seconds the index is 23, and with four frames 23 mod 4 gives frame 3.
		int index = (int)(Time.time*fps);
		index = index % imageFileName.Length;

		// Skipping an unchanged frame avoids resetting the material on every Update.
		if(lastFrameIndex == index)
			return;

		lastFrameIndex = index;
	
		renderer.sharedMaterial.SetTextureOffset("_MainTex", (Vector2)convertedOffsets[index]);
		renderer.sharedMaterial.SetTextureScale ("_MainTex", (Vector2)convertedSizes[index]);
	}

	public void ChangeToImageIndex(int index)
	{
		// The index must lie within the frame list, or the ArrayList lookup throws.
		if(lastFrameIndex == index)
			return;

		lastFrameIndex = index;
		
		renderer.sharedMaterial.SetTextureOffset("_MainTex", (Vector2)convertedOffsets[index]);
		renderer.sharedMaterial.SetTextureScale ("_MainTex", (Vector2)convertedSizes[index]);
	} 
}
