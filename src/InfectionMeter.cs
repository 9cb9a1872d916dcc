/*
 * Draws the player's infection meter each frame. The meter widens with the player's immunity, and
 * a 256 by 10 texture shows the infection level as a lit colour gradient. Start creates the
 * texture and binds it to the material. Update reads player, so player must be set before the
 * first frame, which the play manager does right after instantiating the meter.
 */
using System;
using UnityEngine;

public class InfectionMeter : MonoBehaviour
{
	public GameObject leftPointer;
	public GameObject rightPointer;
	public Material infectionMeterMaterial;
	public Transform meterMeshTransform;
	[NonSerialized]
	public PlayerController player;
	Texture2D infectionMeterTexture;
	static int[] textureDimensions = {256, 10};
	Color[] textureArray = new Color[textureDimensions[0] * textureDimensions[1]];

	void Start()
	{
		MakeTexture();
	}

	void Update()
	{
		// Pointers start at ±4.25 and move out 4 units per unit of immunity, while the mesh scales
		// as 8 + 8·immunity. At immunity 1 the pointers sit at ±8.25 and the mesh scale is 16.
		leftPointer.transform.localPosition = new Vector2(-4.25f - 4.0f * player.immunityFactor, 0.0f);
		rightPointer.transform.localPosition = new Vector2(4.25f + 4.0f * player.immunityFactor, 0.0f);
		meterMeshTransform.localScale = new Vector3(8.0f + 8.0f * player.immunityFactor, 1.0f, 1.0f);
		UpdateTextureArray(player.infectionLevel);
		infectionMeterTexture.SetPixels(textureArray);
		infectionMeterTexture.Apply();
	}

	void MakeTexture()
	{
		infectionMeterTexture = new Texture2D(textureDimensions[0], textureDimensions[1], TextureFormat.RGBA32, false, false);
		infectionMeterTexture.filterMode = FilterMode.Point;
		infectionMeterTexture.wrapMode = TextureWrapMode.Clamp;
		infectionMeterMaterial.mainTexture = infectionMeterTexture;
	}

	void OnDestroy()
	{
		Destroy(infectionMeterTexture);
	}

	void UpdateTextureArray(float infectionLevel)
	{
		for(int x = 0; x < textureDimensions[0]; x++)
		{
			// col runs from 0 to 255/256 across the width. Red and green rise with its square
			// while blue falls linearly, so at x = 128, col = 0.5 gives r 0.175, g 0.55, b 0.5.
			float col = (float)x / textureDimensions[0];
			float r = Mathf.Pow(col, 2.0f) * 0.7f;
			float g = 0.4f + Mathf.Pow(col, 2.0f) * 0.6f;
			float b = 0.8f - (col) * 0.6f;
			// Columns below the infection level are drawn with alpha from 0.5 to 1, and the rest
			// stay faint at 0.1. For example, level 0.3 lights columns 0 through 76.
			float a = (infectionLevel > col) ? 0.5f + col * 0.5f : 0.1f;
			Color c = new Color(r, g, b, a);
			for(int y = 0; y < textureDimensions[1]; y++)
			{
				textureArray[x + y * textureDimensions[0]] = c;
			}
		}
	}
}
