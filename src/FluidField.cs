/*
 * Runs a grid-based 2D fluid simulation each physics step and draws its density into a texture on
 * a material. Density, x velocity and y velocity each have two flat arrays, and an index per
 * quantity picks the active one. Swapping that index turns the last result into the "work" input
 * for the next pass. FixedUpdate diffuses, projects and advects velocity, then fades, caps and
 * advects density, and raises a flag so Update uploads the texture at most once per frame. Other
 * components sample density and velocity and push velocity in world units through the public
 * methods, which map world positions using the object's localScale.
 */
using System.Collections.Generic;

using UnityEngine;


public class FluidField : MonoBehaviour
{
	public GameManager gameManager;
	/// <summary>
	/// Receives the generated texture in Start, so it must be assigned before the component starts.
	/// </summary>
	public Material fluidMaterial;
	private Texture2D fluidTexture;
	/// <summary>
	/// Diffusion rate for both velocity components; Diffuse multiplies it by the cell count and
	/// fixedDeltaTime.
	/// </summary>
	private const float viscosity = 0.00001f;
	private float densityDiffusionRate;
	/// <summary>
	/// Density subtracted per second from every cell by FadeOut; at a step of 0.02 s this is 0.0006
	/// per step.
	/// </summary>
	private const float densityFadeOutRate = 0.03f;
	/// <summary>
	/// Each array holds width*height cells in row-major order (see GetMatrixPosition); the _0/_1
	/// pairs are the active/work buffers chosen by the index fields below.
	/// </summary>
	float[] fluidDensity_0 = new float[Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]];
	float[] fluidDensity_1 = new float[Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]];
	float[] fluidVelocityX_0 = new float[Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]];
	float[] fluidVelocityX_1 = new float[Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]];
	float[] fluidVelocityY_0 = new float[Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]];
	float[] fluidVelocityY_1 = new float[Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]];
	/// <summary>
	/// Scratch grids for RemoveDivergence: the first holds divergence, the second the pressure
	/// estimate. Their border cells are never written, so they stay zero.
	/// </summary>
	float[] divergenceCache1 = new float[Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]];
	float[] divergenceCache2 = new float[Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]];
	/// <summary>
	/// Reused every time the texture is refreshed; its length must match the texture's pixel count
	/// for SetPixels.
	/// </summary>
	Color[] textureArray = new Color[Defines.fluidTextureSize[0] * Defines.fluidTextureSize[1]];
	private int activeDensityMatrixIndex;
	private int activeVelocityXMatrixIndex;
	private int activeVelocityYMatrixIndex;
	/// <summary>
	/// Set by every FixedUpdate and cleared by Update, so several physics steps in one frame still
	/// cause one texture upload.
	/// </summary>
	private bool matrixUpdateAvailable;


	void Start()
	{
		activeDensityMatrixIndex = 0;
		activeVelocityXMatrixIndex = 0;
		activeVelocityYMatrixIndex = 0;

		InitFluidMatrix(fluidDensity_0);
		InitFluidMatrix(fluidDensity_1);
		InitFluidMatrix(fluidVelocityX_0);
		InitFluidMatrix(fluidVelocityX_1);
		InitFluidMatrix(fluidVelocityY_0);
		InitFluidMatrix(fluidVelocityY_1);

		// The texture is created here, which Update relies on before it calls SetPixels.
		MakeTexture();
		matrixUpdateAvailable = true;
	}


	void Update()
	{
		if (matrixUpdateAvailable)
		{
			UpdateTextureArray_Density(textureArray);
			fluidTexture.SetPixels(textureArray);
			fluidTexture.Apply();
			matrixUpdateAvailable = false;
		}
	}


	void FixedUpdate()
	{
		float rate = 0.9f;

		// Swapping first makes the last velocity result the work source; Diffuse then overwrites
		// the active array, using its older contents only as the starting guess.
		SwapActiveVelocityXMatrix();
		Diffuse(GetActiveVelocityXMatrix(), GetWorkVelocityXMatrix(), 5, viscosity);
		SwapActiveVelocityYMatrix();
		Diffuse(GetActiveVelocityYMatrix(), GetWorkVelocityYMatrix(), 5, viscosity);
		// 0.9 squared gives a projection strength of 0.81, so each pass removes most but not all
		// of the divergent part.
		RemoveDivergence(5, Mathf.Pow(rate, 2));

		// After this second swap the diffused, projected velocity sits in the work arrays and
		// serves both as the advected source and as the velocity field that carries it.
		SwapActiveVelocityXMatrix();
		SwapActiveVelocityYMatrix();
		Advect(GetActiveVelocityXMatrix(), GetWorkVelocityXMatrix(), GetWorkVelocityXMatrix(), GetWorkVelocityYMatrix());
		Advect(GetActiveVelocityYMatrix(), GetWorkVelocityYMatrix(), GetWorkVelocityXMatrix(), GetWorkVelocityYMatrix());
		RemoveDivergence(5, Mathf.Pow(rate, 2));

		// Density diffusion runs only for a positive rate; with zero it skips the swap and the
		// density buffers keep their roles.
		if (densityDiffusionRate > 0f)
		{
			SwapActiveDensityMatrix();
			Diffuse(GetActiveDensityMatrix(), GetWorkDensityMatrix(), 5, densityDiffusionRate);
		}

		// Fade and cap act on the current density before the swap, so Advect reads the faded,
		// capped values from the work array.
		FadeOut(GetActiveDensityMatrix(), densityFadeOutRate);
		Min(GetActiveDensityMatrix());
		SwapActiveDensityMatrix();
		Advect(GetActiveDensityMatrix(), GetWorkDensityMatrix(), GetActiveVelocityXMatrix(), GetActiveVelocityYMatrix());

		matrixUpdateAvailable = true;
	}


	/// <summary>
	/// The clamped field position is truncated to a cell index, so the result is the nearest lower
	/// cell's value with no interpolation.
	/// </summary>
	public float GetDensity(in Vector2 worldPosition)
	{
		Vector2 fieldPosition = WorldToFieldPosition(worldPosition);
		return GetActiveDensityMatrix()[GetMatrixPosition((int)fieldPosition.x, (int)fieldPosition.y)];
	}


	public Vector2 GetVelocity(in Vector2 worldPosition)
	{
		Vector2 fieldPosition = WorldToFieldPosition(worldPosition);
		// Grid velocities are in field units per step scale; multiplying by localScale converts
		// them to world units, the inverse of the division in SetVelocity.
		return new Vector2
			(
				GetActiveVelocityXMatrix()[GetMatrixPosition((int)fieldPosition.x, (int)fieldPosition.y)],
				GetActiveVelocityYMatrix()[GetMatrixPosition((int)fieldPosition.x, (int)fieldPosition.y)]
			)
			* FluidVelocityToWorldScalar();
	}


	public void SetVelocity(in Vector2 worldPosition, in Vector2 targetVelocity, float radius, float influenceFactor, float addDensityAmount = 1.0f)
	{
		Vector2 fieldPosition = WorldToFieldPosition(worldPosition);

		// The world radius becomes cells via the length of the per-axis scale vector, and at least
		// 1 cell is always touched.
		Circle((int)fieldPosition.x, (int)fieldPosition.y, Mathf.Max(1, (int)(radius * WorldToFieldScalar().magnitude)), out List<int[]> coords);
		foreach (int[] coord in coords)
		{
			Vector2 fluidVelocity = new Vector2
				(
					GetActiveVelocityXMatrix()[GetMatrixPosition(coord[0], coord[1])],
					GetActiveVelocityYMatrix()[GetMatrixPosition(coord[0], coord[1])]
				)
				* FluidVelocityToWorldScalar();
			// Because the allowed step is the gap times influenceFactor, MoveTowards closes a
			// fraction influenceFactor*fixedDeltaTime of the gap. For example, a gap of 2, factor
			// 0.5 and step 0.02 s move the cell 0.02 toward the target.
			float currentInfluenceFactor = (targetVelocity - fluidVelocity).magnitude * influenceFactor;
			Vector2 target = Vector2.MoveTowards(fluidVelocity, targetVelocity, currentInfluenceFactor * Time.fixedDeltaTime);
			GetActiveVelocityXMatrix()[GetMatrixPosition(coord[0], coord[1])] = target.x / FluidVelocityToWorldScalar().x;
			GetActiveVelocityYMatrix()[GetMatrixPosition(coord[0], coord[1])] = target.y / FluidVelocityToWorldScalar().y;

			if (addDensityAmount > 0.0f)
			{
				// Density added grows with the size of the velocity change, so a body moving with
				// the fluid leaves little trace.
				GetActiveDensityMatrix()[GetMatrixPosition(coord[0], coord[1])] += 0.02f * addDensityAmount * currentInfluenceFactor * Time.fixedDeltaTime;
			}
		}
	}


	/// <summary>
	/// Maps world to grid with the field centred on the world origin. For example, a 64-cell width
	/// with localScale 10 sends x=0 to 32, and x=5 to 64, which is clamped to 63.
	/// </summary>
	private Vector2 WorldToFieldPosition(in Vector2 worldPosition)
	{
		Vector2 fluidFieldSize = new Vector2(Defines.fluidFieldSize[0], Defines.fluidFieldSize[1]);
		Vector2 fieldPosition = worldPosition * (fluidFieldSize / (Vector2)transform.localScale) + fluidFieldSize * 0.5f;
		return new Vector2
			(
				Mathf.Clamp(fieldPosition.x, 0, Defines.fluidFieldSize[0] - 1),
				Mathf.Clamp(fieldPosition.y, 0, Defines.fluidFieldSize[1] - 1)
			);
	}


	private Vector2 WorldToFieldScalar()
	{
		return new Vector2(Defines.fluidFieldSize[0], Defines.fluidFieldSize[1]) / (Vector2)transform.localScale;
	}


	private Vector2 FieldToWorldScalar()
	{
		return (Vector2)transform.localScale / new Vector2(Defines.fluidFieldSize[0], Defines.fluidFieldSize[1]);
	}


	private Vector2 FluidVelocityToWorldScalar()
	{
		return transform.localScale;
	}


	void InitFluidMatrix(float[] matrix, float value = 0.0f)
	{
		for (int i = 0; i < Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]; i++)
		{
			matrix[i] = value;
		}
	}


	void MakeTexture()
	{
		// No mipmaps and point filtering keep one texel per grid cell without blending; the last
		// argument selects a non-linear colour space.
		fluidTexture = new Texture2D(Defines.fluidTextureSize[0], Defines.fluidTextureSize[1], TextureFormat.ARGB32, false, false);
		fluidTexture.filterMode = FilterMode.Point;
		fluidTexture.wrapMode = TextureWrapMode.Clamp;
		fluidMaterial.mainTexture = fluidTexture;
	}


	void OnDestroy()
	{
		// The texture was created in code, so it is destroyed here with the component.
		Destroy(fluidTexture);
	}


	/// <summary>
	/// Texture pixel (x, y) reads cell (x+1, y+1), skipping the outer row and column. Signed
	/// components map around 0.5, so zero velocity shows as mid grey.
	/// </summary>
	void UpdateTextureArray_VelocityDirection(Color[] someTextureArray, float intensity = 1.0f)
	{
		for (int x = 0; x < Defines.fluidTextureSize[0]; x++)
		{
			for (int y = 0; y < Defines.fluidTextureSize[1]; y++)
			{
				someTextureArray[GetTexturePosition(x, y)] = new Color
					(
						Mathf.Clamp01(GetActiveVelocityXMatrix()[GetMatrixPosition(x + 1, y + 1)] * intensity + 0.5f),
						Mathf.Clamp01(GetActiveVelocityYMatrix()[GetMatrixPosition(x + 1, y + 1)] * intensity + 0.5f),
						0.5f
					);
			}
		}
	}


	/// <summary>
	/// Brightness is the velocity magnitude times the intensity, clamped to 1.
	/// </summary>
	void UpdateTextureArray_Velocity(Color[] someTextureArray, float velocityIntensity = 1.0f)
	{
		for (int x = 0; x < Defines.fluidTextureSize[0]; x++)
		{
			for (int y = 0; y < Defines.fluidTextureSize[1]; y++)
			{
				int matrixPosition = GetMatrixPosition(x + 1, y + 1);
				float velocity = Mathf.Sqrt(
						Mathf.Pow(Mathf.Abs(GetActiveVelocityXMatrix()[matrixPosition]), 2) +
						Mathf.Pow(Mathf.Abs(GetActiveVelocityYMatrix()[matrixPosition]), 2)
					);
				someTextureArray[GetTexturePosition(x, y)] = new Color
					(
						Mathf.Clamp01(velocity * velocityIntensity),
						Mathf.Clamp01(velocity * velocityIntensity),
						Mathf.Clamp01(velocity * velocityIntensity)
					);
			}
		}
	}


	/// <summary>
	/// Density 0 gives colour (0.8, 0.7, 0.2) with alpha 0, and density 1 gives (0.4, 1.0, 0.2)
	/// with alpha 1. The 0.75 power makes faint density more visible.
	/// </summary>
	void UpdateTextureArray_Density(Color[] someTextureArray, float intensity = 1.0f)
	{
		for (int x = 0; x < Defines.fluidTextureSize[0]; x++)
		{
			for (int y = 0; y < Defines.fluidTextureSize[1]; y++)
			{
				float density = GetActiveDensityMatrix()[GetMatrixPosition(x + 1, y + 1)];
				float alpha = Mathf.Pow(density, 0.75f);

				someTextureArray[GetTexturePosition(x, y)] = new Color
					(
						0.8f - density * 0.4f,
						0.7f + density * 0.3f,
						0.2f,
						alpha
					);
			}
		}
	}


	/// <summary>
	/// Red and green encode the velocity components around 0.5, and blue encodes density.
	/// </summary>
	void UpdateTextureArray_ComboDebug(Color[] someTextureArray, float velocityIntensity = 1.0f, float densityIntensity = 1.0f)
	{
		for (int x = 0; x < Defines.fluidTextureSize[0]; x++)
		{
			for (int y = 0; y < Defines.fluidTextureSize[1]; y++)
			{
				someTextureArray[GetTexturePosition(x, y)] = new Color
					(
						Mathf.Clamp01(GetActiveVelocityXMatrix()[GetMatrixPosition(x + 1, y + 1)] * velocityIntensity + 0.5f),
						Mathf.Clamp01(GetActiveVelocityYMatrix()[GetMatrixPosition(x + 1, y + 1)] * velocityIntensity + 0.5f),
						Mathf.Clamp01(GetActiveDensityMatrix()[GetMatrixPosition(x + 1, y + 1)] * densityIntensity)
					);
			}
		}
	}


	/// <summary>
	/// Each channel mixes density and speed with its own exponent before clamping, so faster or
	/// denser areas shift toward white.
	/// </summary>
	void UpdateTextureArray_Combo(Color[] someTextureArray, float intensity = 1.0f)
	{
		for (int x = 0; x < Defines.fluidTextureSize[0]; x++)
		{
			for (int y = 0; y < Defines.fluidTextureSize[1]; y++)
			{
				int matrixPosition = GetMatrixPosition(x + 1, y + 1);
				float velocity = Mathf.Sqrt(
						Mathf.Pow(Mathf.Abs(GetActiveVelocityXMatrix()[matrixPosition]), 2) +
						Mathf.Pow(Mathf.Abs(GetActiveVelocityYMatrix()[matrixPosition]), 2)
					);
				float density = GetActiveDensityMatrix()[matrixPosition];

				someTextureArray[GetTexturePosition(x, y)] = new Color
					(
						Mathf.Clamp01((Mathf.Pow(density * 1, 1.0f) * 0.6f + Mathf.Pow(velocity * 1, 0.8f) * 1.0f) * intensity),
						Mathf.Clamp01((Mathf.Pow(density * 1, 1.0f) * 1.0f + Mathf.Pow(velocity * 1, 2.0f) * 1.0f) * intensity),
						Mathf.Clamp01((Mathf.Pow(density * 1, 0.5f) * 1.0f + Mathf.Pow(velocity * 1, 2.0f) * 1.0f) * intensity)
					);
			}
		}
	}


	void CreateSourceVelocities()
	{
	}


	/// <summary>
	/// Raises interior density toward 1 in a fixed pattern of two crossing sine waves, scaled by
	/// how far each cell is below 1.
	/// </summary>
	void CreateSourceDensities()
	{
		float xFactor = 100.0f / Defines.fluidFieldSize[0];
		float yFactor = 100.0f / Defines.fluidFieldSize[1];
		for (int x = 1; x < Defines.fluidFieldSize[0] - 1; x++)
		{
			for (int y = 1; y < Defines.fluidFieldSize[1] - 1; y++)
			{
				GetActiveDensityMatrix()[GetMatrixPosition(x, y)] += Time.fixedDeltaTime * 0.05f * (1.0f - GetActiveDensityMatrix()[GetMatrixPosition(x, y)])
					* Mathf.Pow((Mathf.Sin(x * xFactor * 0.25f + y * yFactor * 0.25f) * 0.5f + 0.5f + Mathf.Sin(x * xFactor * 0.16f - y * yFactor * 0.16f) * 0.5f + 0.5f) / 2.0f, 2);
			}
		}
	}


	/// <summary>
	/// Solves implicit diffusion by Gauss-Seidel: cells are updated in place, so later cells in a
	/// sweep already see their updated neighbours. workMatrix holds the previous values, and border
	/// cells are left unchanged. Example: rate 0.00001, 64x64 cells and a 0.02 s step give change
	/// 0.00082.
	/// </summary>
	void Diffuse(float[] activeMatrix, float[] workMatrix, int iterations = 10, float rate = 0.001f)
	{
		float change = rate * Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1] * Time.fixedDeltaTime;

		for (int i = 0; i < iterations; i++)
		{
			for (int x = 1; x < Defines.fluidFieldSize[0] - 1; x++)
			{
				for (int y = 1; y < Defines.fluidFieldSize[1] - 1; y++)
				{
					activeMatrix[GetMatrixPosition(x, y)] =
						(
							workMatrix[GetMatrixPosition(x, y)] +
							change * (
								activeMatrix[GetMatrixPosition(x - 1, y)] +
								activeMatrix[GetMatrixPosition(x + 1, y)] +
								activeMatrix[GetMatrixPosition(x, y - 1)] +
								activeMatrix[GetMatrixPosition(x, y + 1)]
							)
						) / (1 + 4 * change);
				}
			}
		}
	}


	void FadeOut(float[] activeMatrix, float rate = 0.1f)
	{
		for (int x = 0; x < Defines.fluidFieldSize[0]; x++)
		{
			for (int y = 0; y < Defines.fluidFieldSize[1]; y++)
			{
				// The result never drops below 0.
				activeMatrix[GetMatrixPosition(x, y)] = Mathf.Max(0, activeMatrix[GetMatrixPosition(x, y)] - rate * Time.fixedDeltaTime);
			}
		}
	}


	/// <summary>
	/// Despite the name, this caps each cell at min (default 1) from above.
	/// </summary>
	void Min(float[] activeMatrix, float min = 1f)
	{
		for (int x = 0; x < Defines.fluidFieldSize[0]; x++)
		{
			for (int y = 0; y < Defines.fluidFieldSize[1]; y++)
			{
				activeMatrix[GetMatrixPosition(x, y)] = Mathf.Min(min, activeMatrix[GetMatrixPosition(x, y)]);
			}
		}
	}


	/// <summary>
	/// Semi-Lagrangian step: each interior cell traces back along its velocity and takes a bilinear
	/// sample of workMatrix there.
	/// </summary>
	void Advect(float[] activeMatrix, float[] workMatrix, float[] velocityXMatrix, float[] velocityYMatrix, float rate = 1.0f)
	{
		float changeX = rate * Defines.fluidFieldSize[0] * Time.fixedDeltaTime;
		float changeY = rate * Defines.fluidFieldSize[1] * Time.fixedDeltaTime;

		for (int x = 1; x < Defines.fluidFieldSize[0] - 1; x++)
		{
			for (int y = 1; y < Defines.fluidFieldSize[1] - 1; y++)
			{
				float posX = x - velocityXMatrix[GetMatrixPosition(x, y)] * changeX;
				float posY = y - velocityYMatrix[GetMatrixPosition(x, y)] * changeY;
				// Clamping to [0.5, size-1.5] keeps i1 = i0+1 within the grid.
				if (posX < 0.5f)
				{
					posX = 0.5f;
				}
				if (posX > Defines.fluidFieldSize[0] - 1.5f)
				{
					posX = Defines.fluidFieldSize[0] - 1.5f;
				}
				int i0 = (int)posX;
				int i1 = i0 + 1;
				if (posY < 0.5f)
				{
					posY = 0.5f;
				}
				if (posY > Defines.fluidFieldSize[1] - 1.5f)
				{
					posY = Defines.fluidFieldSize[1] - 1.5f;
				}
				int j0 = (int)posY;
				int j1 = j0 + 1;
				// Bilinear weights: for posX 3.25, i0 is 3, s1 is 0.25 and s0 is 0.75.
				float s1 = posX - i0;
				float s0 = 1 - s1;
				float t1 = posY - j0;
				float t0 = 1 - t1;
				activeMatrix[GetMatrixPosition(x, y)] = s0 * (t0 * workMatrix[GetMatrixPosition(i0, j0)] + t1 * workMatrix[GetMatrixPosition(i0, j1)])
					+ s1 * (t0 * workMatrix[GetMatrixPosition(i1, j0)] + t1 * workMatrix[GetMatrixPosition(i1, j1)]);
			}
		}
	}


	/// <summary>
	/// Projection step: measure divergence, estimate pressure by Jacobi-style sweeps starting from
	/// zero, then subtract strength times the pressure gradient from the active velocity.
	/// </summary>
	void RemoveDivergence(int iterations = 10, float strength = 1.0f)
	{
		float h = 1.0f / Mathf.Sqrt(Defines.fluidFieldSize[0] * Defines.fluidFieldSize[1]);

		for (int x = 1; x < Defines.fluidFieldSize[0] - 1; x++)
		{
			for (int y = 1; y < Defines.fluidFieldSize[1] - 1; y++)
			{
				divergenceCache1[GetMatrixPosition(x, y)] = -0.5f * h * (
						GetActiveVelocityXMatrix()[GetMatrixPosition(x + 1, y)] - GetActiveVelocityXMatrix()[GetMatrixPosition(x - 1, y)] +
						GetActiveVelocityYMatrix()[GetMatrixPosition(x, y + 1)] - GetActiveVelocityYMatrix()[GetMatrixPosition(x, y - 1)]
					);
				divergenceCache2[GetMatrixPosition(x, y)] = 0.0f;
			}
		}

		for (int i = 0; i < iterations; i++)
		{
			for (int x = 1; x < Defines.fluidFieldSize[0] - 1; x++)
			{
				for (int y = 1; y < Defines.fluidFieldSize[1] - 1; y++)
				{
					divergenceCache2[GetMatrixPosition(x, y)] = (
							divergenceCache1[GetMatrixPosition(x, y)] +
							divergenceCache2[GetMatrixPosition(x - 1, y)] + divergenceCache2[GetMatrixPosition(x + 1, y)] +
							divergenceCache2[GetMatrixPosition(x, y - 1)] + divergenceCache2[GetMatrixPosition(x, y + 1)]
						) / 4;
				}
			}
		}

		for (int x = 1; x < Defines.fluidFieldSize[0] - 1; x++)
		{
			for (int y = 1; y < Defines.fluidFieldSize[1] - 1; y++)
			{
				GetActiveVelocityXMatrix()[GetMatrixPosition(x, y)] -= 0.5f * strength * (divergenceCache2[GetMatrixPosition(x + 1, y)] - divergenceCache2[GetMatrixPosition(x - 1, y)]) / h;
				GetActiveVelocityYMatrix()[GetMatrixPosition(x, y)] -= 0.5f * strength * (divergenceCache2[GetMatrixPosition(x, y + 1)] - divergenceCache2[GetMatrixPosition(x, y - 1)]) / h;
			}
		}
	}


	void SetBoundaryCells(float[] matrix)
	{
		for (int x = 0; x < Defines.fluidFieldSize[0]; x++)
		{
			matrix[GetMatrixPosition(x, 0)] = 0;
			matrix[GetMatrixPosition(x, Defines.fluidFieldSize[1] - 1)] = 0;
		}

		for (int y = 0; y < Defines.fluidFieldSize[1]; y++)
		{
			matrix[GetMatrixPosition(0, y)] = 0;
			matrix[GetMatrixPosition(Defines.fluidFieldSize[0] - 1, y)] = 0;
		}
	}


	/// <summary>
	/// The active buffer holds the current values; the work buffer holds the previous ones.
	/// </summary>
	float[] GetActiveDensityMatrix()
	{
		return activeDensityMatrixIndex == 0 ? fluidDensity_0 : fluidDensity_1;
	}


	float[] GetWorkDensityMatrix()
	{
		return activeDensityMatrixIndex == 0 ? fluidDensity_1 : fluidDensity_0;
	}


	float[] GetActiveVelocityXMatrix()
	{
		return activeVelocityXMatrixIndex == 0 ? fluidVelocityX_0 : fluidVelocityX_1;
	}


	float[] GetWorkVelocityXMatrix()
	{
		return activeVelocityXMatrixIndex == 0 ? fluidVelocityX_1 : fluidVelocityX_0;
	}


	float[] GetActiveVelocityYMatrix()
	{
		return activeVelocityYMatrixIndex == 0 ? fluidVelocityY_0 : fluidVelocityY_1;
	}


	float[] GetWorkVelocityYMatrix()
	{
		return activeVelocityYMatrixIndex == 0 ? fluidVelocityY_1 : fluidVelocityY_0;
	}


	void SwapActiveDensityMatrix()
	{
		// 1 - index toggles between 0 and 1.
		activeDensityMatrixIndex = 1 - activeDensityMatrixIndex;
	}


	void SwapActiveVelocityXMatrix()
	{
		activeVelocityXMatrixIndex = 1 - activeVelocityXMatrixIndex;
	}


	void SwapActiveVelocityYMatrix()
	{
		activeVelocityYMatrixIndex = 1 - activeVelocityYMatrixIndex;
	}


	private int GetMatrixPosition(int x, int y)
	{
		// Row-major: with width 64, cell (3, 2) is index 131.
		return x + y * Defines.fluidFieldSize[0];
	}


	private int GetTexturePosition(int x, int y)
	{
		return x + y * Defines.fluidTextureSize[0];
	}


	/// <summary>
	/// Collects interior cells in a disc, with half-open ranges and border cells excluded. For
	/// radius 2 it yields 8 cells: none for i=-2, two each for i=-1 and i=1, and four for i=0.
	/// </summary>
	private void Circle(int x, int y, int radius, out List<int[]> coords)
	{
		coords = new List<int[]>();
		for (int i = -radius; i < radius; i++)
		{
			int max = (int)Mathf.Sqrt(radius * radius - i * i);
			for (int j = -max; j < max; j++)
			{
				if (i + x > 0 && j + y > 0 && i + x < Defines.fluidFieldSize[0] - 1 && j + y < Defines.fluidFieldSize[1] - 1)
				{
					coords.Add(new int[] { i + x, j + y });
				}
			}
		}
	}
}
