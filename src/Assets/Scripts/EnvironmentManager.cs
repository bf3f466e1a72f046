/*
 * Gives the scene's background layers a parallax effect and fills the map with randomly textured
 * grass. Awake publishes the static instance and records each layer's starting height. Update acts
 * only when the camera has moved and is not in an action. It then sets each layer's x as a fixed
 * fraction of the camera's x, and moves its y within that layer's min/max band according to how
 * high the camera sits between the game's camera height limits.
 */
using UnityEngine;

public class EnvironmentManager : MonoBehaviour 
{
	public GameObject wallLeft, wallRight;
	public GameObject[] staticLightShafts;
	public Renderer[] envSRs;
	public ParticleSystem effectLeaf;
	public Transform backgroundContainer, foregroundContainer, grassContainer;
	public float skyMinHeight, skyMaxHeight, groundMinY, groundMaxY;
	
	public Transform farLayer, midLayer, nearLayer, nearerLayer, nearestLayer;
	private float farOriY, midOriY, nearOriY, nearerOriY, nearestOriY;
	public float farMaxY, farMinY, farRateX;
	public float midMaxY, midMinY, midRateX;
	public float nearMaxY, nearMinY, nearRateX;
	public float nearerMaxY, nearerMinY, nearerRateX;
	public float nearestMaxY, nearestMinY, nearestRateX;
	private Vector3 oriCamPos;
	
	// Use this for initialization
	void Awake ()
	{
		instance = this;

		
		farOriY = farLayer.position.y;
		midOriY = midLayer.position.y;
		nearOriY = nearLayer.position.y;
		nearerOriY = nearerLayer.position.y;
		nearestOriY = nearestLayer.position.y;
	}
	
	// Use this for initialization
	void Start ()
	{
		oldCamPos = CameraFollow.instance.transform.position;
		oriCamPos = oldCamPos;
	}
	
	Vector3 oldCamPos;
	public bool isOutsideObjDisabled = true;
	
	// Update is called once per frame
	void Update ()
	{
		if(!CameraFollow.instance.isInAction && CameraFollow.instance.transform.position != oldCamPos)
		{
			oldCamPos = CameraFollow.instance.transform.position;
			// This is the camera's relative height and is not clamped. For example, with a minimum
			// of 0, a maximum of 10 and the camera at y=5, it is 0.5, so each layer gets y = oriY
			// + minY + (maxY-minY)*0.5. A camera outside the limits extrapolates past the band.
			float perHeight = (CameraFollow.instance.transform.position.y - GameManager.minCamHeight) / (GameManager.maxCamHeight - GameManager.minCamHeight);
			
			// A rate of 0.5 makes the layer travel half as far as the camera horizontally.
			farLayer.position = new Vector3(farRateX * CameraFollow.instance.transform.position.x, farOriY + farMinY + (farMaxY - farMinY) * perHeight , farLayer.position.z);
			midLayer.position = new Vector3(midRateX * CameraFollow.instance.transform.position.x, midOriY + midMinY + (midMaxY - midMinY) * perHeight , midLayer.position.z);
			nearLayer.position = new Vector3(nearRateX * CameraFollow.instance.transform.position.x, nearOriY + nearMinY + (nearMaxY - nearMinY) * perHeight , nearLayer.position.z);
			nearerLayer.position = new Vector3(nearerRateX * CameraFollow.instance.transform.position.x, nearerOriY + nearerMinY + (nearerMaxY - nearerMinY) * perHeight , nearerLayer.position.z);
			nearestLayer.position = new Vector3(nearestRateX * CameraFollow.instance.transform.position.x, nearestOriY + nearestMinY + (nearestMaxY - nearestMinY) * perHeight , nearestLayer.position.z);
			
			// Each renderer's active state follows whether the camera reports it outside the
			// viewport, and it is re-checked only on frames where the camera moved.
			if(isOutsideObjDisabled)
			{
				for(int i = 0; i < envSRs.Length; i++)
				{
					if(CameraFollow.instance.isOutsideViewport(envSRs[i]))
					{
						envSRs[i].gameObject.SetActive(false);
					}
					else
					{
						envSRs[i].gameObject.SetActive(true);
					}
				}
			}
		}
	}
	
	public float[] grassGap = new float[]{0.1f,0.3f};
	
	public void placeGrass()
	{
		float gap = 3;
		Texture[] arrGrassTx = Resources.LoadAll<Texture>("Prefabs/Environment/Grass");
		int lastId = -1;
		GameObject grassPrf = Resources.Load<GameObject>("Prefabs/Environment/GrassPrefab");
		
		// Grass starts 3 units past the left map edge and keeps going until it passes 3 units
		// beyond the right edge. For a mapWidth of 20 it covers x from -13 to 13, with a piece
		// every 0.1 to 0.3 units.
		float grassX = -GameManager.mapWidth / 2f - gap;

		do
		{
			int id = Random.Range(0, arrGrassTx.Length);
			// Picking the same texture twice in a row is rejected when more than one exists. The
			// continue jumps to the loop test without advancing grassX, so it simply rolls again.
			if (id == lastId && arrGrassTx.Length > 1)
			{
				continue;
			}
			lastId = id;
			GameObject grass = Instantiate(grassPrf);
			grass.transform.parent = grassContainer;
			grass.transform.localPosition = new Vector3(grassX,0.44f,0);
			grass.GetComponent<MeshRenderer>().material.mainTexture = arrGrassTx[id];
			grassX += Random.Range(grassGap[0], grassGap[1]);
			
		} while (grassX < GameManager.mapWidth / 2f + gap);
	}

	public static EnvironmentManager instance;
}
