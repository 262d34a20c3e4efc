/*
 * Shows one atlas image by asking the BackWork object for its pixel rect and the atlas size. It
 * then sets the material's texture offset and scale to that region and sizes the object to match.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour 
{
	public Material material;
	public string atlasFilePath;
	public string imageFileName;
	public float scaleDownFactor = 1f;

	private Vector2 offset;
	private Vector2 size;
	private Vector2 textureAtlasSize;
	private Vector2 convertedSize;
	private Vector2 convertedOffset;
	
	void Start ()
	{
		if(imageFileName.Length > 0)
		{
			doWork();
		}
	}

	public void doWork()
	{
		createOffsetsAndSizes();

		renderer.material.SetTextureOffset("_MainTex", convertedOffset);
		renderer.material.SetTextureScale ("_MainTex", convertedSize);
	}

	private void createOffsetsAndSizes()
	{
		BackWork bWork = GameObject.Find("BackWork").GetComponent<BackWork>();
		textureAtlasSize = bWork.GetMetaDataFor(atlasFilePath);
		Rect fileRect = bWork.GetRectFor(imageFileName, atlasFilePath);
		
		offset = new Vector2(fileRect.x, fileRect.y);
		size = new Vector2 (fileRect.width, fileRect.height) ;

		transform.localScale = new Vector3(size.x/(scaleDownFactor*100f), size.y/(scaleDownFactor*100f), transform.localScale.z);

		convertedSize = new Vector2(size.x/textureAtlasSize.x, size.y/textureAtlasSize.y);
		// UV y runs from the bottom, so the y measured from the top is flipped. Example: a 1024 by
		// 1024 atlas and a frame at x 256, y 0, w 128, h 64 give a scale of 0.125 by 0.0625 and an
		// offset of 0.25, 0.9375.
		convertedOffset = new Vector2(offset.x/textureAtlasSize.x, 1.0f-offset.y/textureAtlasSize.y - convertedSize.y);
	}
}
