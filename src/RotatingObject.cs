using System;
using System.Collections.Generic;
using UnityEngine;
public class ColorToggleExt : MonoBehaviour
{
	public Color PressedColor;
	public Color NormalColor;
	private void Start()
	{
		UnityEngine.UI.Image component = transform.gameObject.GetComponent<UnityEngine.UI.Image>();
		if (component != null)
		{
			component.color = NormalColor;
		}
	}
	private void Update()
	{
		UnityEngine.UI.Toggle component = transform.gameObject.GetComponent<UnityEngine.UI.Toggle>();
		UnityEngine.UI.Image component2 = transform.gameObject.GetComponent<UnityEngine.UI.Image>();
		if (component != null && component2 != null)
		{
			if (component.isOn)
			{
				component2.color = PressedColor;
				return;
			}
			component2.color = NormalColor;
		}
	}
}
public class DecalTarget : MonoBehaviour
{
	public uint collectionAlgorithmMarker;
}
public class FadeInBackground : MonoBehaviour
{
	private void Awake()
	{
		this.targetImage = base.GetComponent<UnityEngine.UI.Image>();
		this.originalColor = this.targetImage.color;
	}
	private void OnEnable()
	{
		if (!FadeInBackground.overrideDisableNextTransition)
		{
			this.targetImage.color = new Color(0f, 0f, 0f, 0f);
		}
		FadeInBackground.overrideDisableNextTransition = false;
	}
	private void Update()
	{
		if (this.targetImage.color.a != this.originalColor.a)
		{
			this.targetImage.color = new Color(this.originalColor.r, this.originalColor.g, this.originalColor.b, Mathf.MoveTowards(this.targetImage.color.a, this.originalColor.a, Time.deltaTime * 6f));
		}
	}
	private UnityEngine.UI.Image targetImage;
	private Color originalColor;
	public static bool overrideDisableNextTransition;
}
public class GameServices
{
	public static void init()
	{
		if (GameServices.inited)
		{
			return;
		}
		GameServices.inited = true;
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build());
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();
		Debug.Log("Current state of GPGS usage: " + (GameServicesState)PlayerSave.current.useGameServices);
		if (PlayerSave.current.useGameServices == 0u || PlayerSave.current.useGameServices == 1u)
		{
			Debug.Log("Trying to autologin to GPGS.");
			GameServices.LoginGooglePlay();
		}
	}
	public static void LoginGooglePlay()
	{
		Social.localUser.Authenticate(delegate(bool success)
		{
			if (success)
			{
				Debug.Log("Login successful!");
				PlayerSave.current.useGameServices = 1u;
			}
			else
			{
				Debug.LogWarning("Failed to sign in with Google Play Games.");
				PlayerSave.current.useGameServices = 2u;
			}
			PlayerSave.flush();
		});
	}
	public static void Logout()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		Debug.LogWarning("Logged out of GPG");
		PlayerSave.current.useGameServices = 2u;
		PlayerSave.flush();
	}
	public static void update()
	{
		if (PlayerSave.current.useGameServices == 1u)
		{
			if (!Social.localUser.authenticated)
			{
				Debug.LogWarning("the logout has been triggered from another part of te code.");
				PlayerSave.current.useGameServices = 2u;
				PlayerSave.flush();
				return;
			}
			if (GameServices.requestRemoteSaveSignal)
			{
				GameServices.requestRemoteSaveSignal = false;
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("Faraway.save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, new Action<GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata>(GameServices.OnSavedGameOpenedLoad));
			}
			if (GameServices.canSave && GameServices.dataToWriteToCloud != null)
			{
				GameServices.canSave = false;
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("Faraway.save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, new Action<GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata>(GameServices.OnSavedGameOpenedSave));
			}
		}
	}
	public static void resetAllAchievements()
	{
	}
	public static void saveAchievement(string achievementId)
	{
		Debug.Log("Reporting achievement: " + achievementId);
		if (PlayerSave.current.useGameServices == 1u)
		{
			Debug.Log("Reporting achievement: " + achievementId);
			Social.ReportProgress(achievementId, 100.0, null);
		}
	}
	public static void showAchievementsUi()
	{
		Debug.Log((GameServicesState)PlayerSave.current.useGameServices);
		Social.ShowAchievementsUI();
	}
	private static void OnSavedGameOpenedLoad(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			if (game.TotalTimePlayed.TotalSeconds > PlayerSave.current.playTime)
			{
				Debug.Log("GameServices.OnSavedGameOpenedLoad attempting to read binary data");
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, new Action<GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, byte[]>(GameServices.OnSavedGameDataRead));
				return;
			}
			Debug.Log("GameServices.OnSavedGameOpenedLoad rejecting server save, local is newer");
			GameServices.canSave = true;
			return;
		}
		else
		{
			Debug.Log("GameServices.OnSavedGameOpenedLoad Failed: " + status);
			GameServices.canSave = true;
		}
	}
	private static void OnSavedGameDataRead(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] data)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			Debug.Log("GameServices.OnSavedGameDataRead loading and using cloud save.");
			using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(data))
			{
				using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(memoryStream))
				{
					PlayerSave.readSave(binaryReader);
				}
			}
			GameServices.canSave = true;
			return;
		}
		else
		{
			Debug.Log("GameServices.OnSavedGameDataRead Failed: " + status);
			GameServices.canSave = true;
		}
	}
	private static void OnSavedGameOpenedSave(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			Debug.Log("GameServices.OnSavedGameOpenedSave attempting to write binary data");
			GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate savedGameMetadataUpdate = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(TimeSpan.FromSeconds(GameServices.dataToWriteToCloudPlayTime)).WithUpdatedDescription("Saved game at " + DateTime.Now).Build();
			GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, savedGameMetadataUpdate, GameServices.dataToWriteToCloud, new Action<GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata>(GameServices.OnSavedGameWritten));
		}
		else
		{
			Debug.Log("GameServices.OnSavedGameOpenedSave Failed: " + status);
			GameServices.canSave = true;
		}
		GameServices.dataToWriteToCloud = null;
	}
	private static void OnSavedGameWritten(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			Debug.Log("GameServices.OnSavedGameWritten Success!");
			GameServices.canSave = true;
			return;
		}
		Debug.Log("GameServices.OnSavedGameWritten Failed: " + status);
		GameServices.canSave = true;
	}
	private static bool requestRemoteSaveSignal = true;
	private static bool canSave = false;
	public const string achievementSecretNote = "ACHIEVEMENT_ID_SECRET_NOTE";
	public const string achievementAllNotes = "ACHIEVEMENT_ID_ALL_NOTES";
	public const string achievementClumsy = "ACHIEVEMENT_ID_CLUMSY";
	public const string achievementMasterOfDestruction = "ACHIEVEMENT_ID_MASTER_OF_DESTRUCTION";
	public const string achievementFirstSteps = "ACHIEVEMENT_ID_FIRST_STEPS";
	public const string achievementMasterExplorer = "ACHIEVEMENT_ID_MASTER_EXPLORER";
	public const string achievementJuniorExplorer = "ACHIEVEMENT_ID_JUNIOR_EXPLORER";
	public const string achievementTourist = "ACHIEVEMENT_ID_TOURIST";
	public const string achievementAnnoyingTourist = "ACHIEVEMENT_ID_ANNOYING_TOURIST";
	public const string achievementSecretLevel = "ACHIEVEMENT_ID_SECRET_LEVEL";
	public static byte[] dataToWriteToCloud;
	public static double dataToWriteToCloudPlayTime;
	private static bool inited = false;
}
[ExecuteInEditMode]
public class GeometryDecal : MonoBehaviour
{
	private static bool InsideTriangleIgnoreY(Vector3 A, Vector3 B, Vector3 C, Vector3 P)
	{
		float num = C.x - B.x;
		float num2 = C.z - B.z;
		float num3 = A.x - C.x;
		float num4 = A.z - C.z;
		float num5 = B.x - A.x;
		float num6 = B.z - A.z;
		float num7 = P.x - A.x;
		float num8 = P.z - A.z;
		float num9 = P.x - B.x;
		float num10 = P.z - B.z;
		float num11 = P.x - C.x;
		float num12 = P.z - C.z;
		float num13 = num * num10 - num2 * num9;
		float num14 = num5 * num8 - num6 * num7;
		float num15 = num3 * num12 - num4 * num11;
		return num13 >= 0f && num15 >= 0f && num14 >= 0f;
	}
	private static float DotIgnoreY(Vector3 A, Vector3 B)
	{
		return A.x * B.x + A.z * B.z;
	}
	private static bool LineIntersectionIgnoreY(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, out Vector3 i)
	{
		float num = p1.x - p0.x;
		float num2 = p1.z - p0.z;
		float num3 = p1.y - p0.y;
		float num4 = p3.x - p2.x;
		float num5 = p3.z - p2.z;
		float num6 = (-num2 * (p0.x - p2.x) + num * (p0.z - p2.z)) / (-num4 * num2 + num * num5);
		float num7 = (num4 * (p0.z - p2.z) - num5 * (p0.x - p2.x)) / (-num4 * num2 + num * num5);
		if (num6 >= 0f && num6 <= 1f && num7 >= 0f && num7 <= 1f)
		{
			i = new Vector3(p0.x + num7 * num, p0.y + num7 * num3, p0.z + num7 * num2);
			return true;
		}
		i = Vector3.zero;
		return false;
	}
	private static Vector3 pointOnAPlaneWithSampledY(Vector3 point, Plane plane)
	{
		float num = -(plane.normal.z * point.z + plane.distance + plane.normal.x * point.x) / plane.normal.y;
		return new Vector3(point.x, num, point.z);
	}
	private static void constructDecal(GameObject decalContainer, GameObject[] objects)
	{
		Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		int num = 0;
		Vector3[] array = new Vector3[]
		{
			new Vector3(-0.5f, -0.5f, -0.5f),
			new Vector3(-0.5f, -0.5f, 0.5f),
			new Vector3(0.5f, -0.5f, 0.5f),
			new Vector3(0.5f, -0.5f, -0.5f)
		};
		foreach (GameObject gameObject in objects)
		{
			if (gameObject.GetComponentInChildren<MeshFilter>())
			{
				Mesh sharedMesh = gameObject.GetComponentInChildren<MeshFilter>().sharedMesh;
				Vector3[] vertices = sharedMesh.vertices;
				Vector3[] normals = sharedMesh.normals;
				int[] triangles = sharedMesh.triangles;
				Matrix4x4 matrix4x = decalContainer.transform.worldToLocalMatrix * gameObject.transform.localToWorldMatrix;
				for (int j = 0; j < triangles.Length; j += 3)
				{
					Vector3[] array2 = new Vector3[]
					{
						matrix4x.MultiplyPoint3x4(vertices[triangles[j]]),
						matrix4x.MultiplyPoint3x4(vertices[triangles[j + 1]]),
						matrix4x.MultiplyPoint3x4(vertices[triangles[j + 2]])
					};
					Vector3[] array3 = new Vector3[]
					{
						matrix4x.MultiplyVector(normals[triangles[j]]),
						matrix4x.MultiplyVector(normals[triangles[j + 1]]),
						matrix4x.MultiplyVector(normals[triangles[j + 2]])
					};
					if (bounds.Contains(array2[0]) && bounds.Contains(array2[1]) && bounds.Contains(array2[2]))
					{
						GeometryDecal.decalVertices[num] = array2[0] + array3[0] * 0f;
						GeometryDecal.decalVertices[num + 1] = array2[1] + array3[1] * 0f;
						GeometryDecal.decalVertices[num + 2] = array2[2] + array3[2] * 0f;
						GeometryDecal.decalUvs[num].x = array2[0].x + 0.5f;
						GeometryDecal.decalUvs[num].y = array2[0].z + 0.5f;
						GeometryDecal.decalUvs[num + 1].x = array2[1].x + 0.5f;
						GeometryDecal.decalUvs[num + 1].y = array2[1].z + 0.5f;
						GeometryDecal.decalUvs[num + 2].x = array2[2].x + 0.5f;
						GeometryDecal.decalUvs[num + 2].y = array2[2].z + 0.5f;
						GeometryDecal.decalTriangles[num] = num;
						GeometryDecal.decalTriangles[num + 1] = num + 1;
						GeometryDecal.decalTriangles[num + 2] = num + 2;
						num += 3;
					}
					else if (!(array2[0].y < -0.5f) && !(array2[1].y < -0.5f) && !(array2[2].y < -0.5f) && !(array2[0].y > 0.5f) && !(array2[1].y > 0.5f) && !(array2[2].y > 0.5f))
					{
						int num2 = 0;
						Plane plane = new Plane(array2[0], array2[1], array2[2]);
						for (int k = 0; k < 4; k++)
						{
							if (GeometryDecal.InsideTriangleIgnoreY(array2[0], array2[2], array2[1], array[k]))
							{
								GeometryDecal.cropped[num2++] = GeometryDecal.pointOnAPlaneWithSampledY(array[k], plane);
							}
						}
						if (num2 < 4)
						{
							for (int l = 0; l < 3; l++)
							{
								Vector3 vector = array2[l];
								Vector3 vector2 = array2[(l + 1) % 3];
								Vector3 lhs = vector2 - vector;
								if (bounds.Contains(vector))
								{
									GeometryDecal.cropped[num2++] = vector;
								}
								int num3 = 0;
								Vector3 v = Vector3.zero;
								for (int m = 0; m < 4; m++)
								{
									Vector3 vector3 = array[m];
									Vector3 vector4 = array[(m + 1) % 4];
									if (GeometryDecal.LineIntersectionIgnoreY(vector, vector2, vector3, vector4, out v))
									{
										if (num3 == 0)
										{
											GeometryDecal.cropped[num2++] = v;
											num3++;
										}
										else
										{
											Vector3 lhs2 = GeometryDecal.cropped[num2 - 1] - vector;
											Vector3 rhs = v - vector;
											if (GeometryDecal.DotIgnoreY(lhs, lhs2) < GeometryDecal.DotIgnoreY(lhs, rhs))
											{
												GeometryDecal.cropped[num2++] = v;
											}
											else
											{
												Vector3 vector5 = GeometryDecal.cropped[num2 - 1];
												GeometryDecal.cropped[num2 - 1] = v;
												GeometryDecal.cropped[num2++] = vector5;
											}
											num3++;
										}
									}
								}
							}
						}
						Vector3 b = Vector3.zero;
						for (int n = 0; n < num2; n++)
						{
							b += GeometryDecal.cropped[n];
						}
						b /= (float)num2;
						for (int num4 = 0; num4 < num2; num4++)
						{
							GeometryDecal.scores[num4] = Mathf.Atan2(GeometryDecal.cropped[num4].x - b.x, GeometryDecal.cropped[num4].z - b.z);
						}
						for (int num5 = 1; num5 < num2; num5++)
						{
							for (int num6 = num5; num6 > 0 && GeometryDecal.scores[num6] < GeometryDecal.scores[num6 - 1]; num6--)
							{
								float num7 = GeometryDecal.scores[num6 - 1];
								GeometryDecal.scores[num6 - 1] = GeometryDecal.scores[num6];
								GeometryDecal.scores[num6] = num7;
								Vector3 vector6 = GeometryDecal.cropped[num6 - 1];
								GeometryDecal.cropped[num6 - 1] = GeometryDecal.cropped[num6];
								GeometryDecal.cropped[num6] = vector6;
							}
						}
						if (num2 >= 3)
						{
							for (int num8 = 0; num8 < num2 - 2; num8++)
							{
								GeometryDecal.decalVertices[num] = GeometryDecal.cropped[num8] + plane.normal * 0f;
								GeometryDecal.decalVertices[num + 1] = GeometryDecal.cropped[num8 + 1] + plane.normal * 0f;
								GeometryDecal.decalVertices[num + 2] = GeometryDecal.cropped[num2 - 1] + plane.normal * 0f;
								GeometryDecal.decalUvs[num].x = GeometryDecal.decalVertices[num].x + 0.5f;
								GeometryDecal.decalUvs[num].y = GeometryDecal.decalVertices[num].z + 0.5f;
								GeometryDecal.decalUvs[num + 1].x = GeometryDecal.decalVertices[num + 1].x + 0.5f;
								GeometryDecal.decalUvs[num + 1].y = GeometryDecal.decalVertices[num + 1].z + 0.5f;
								GeometryDecal.decalUvs[num + 2].x = GeometryDecal.decalVertices[num + 2].x + 0.5f;
								GeometryDecal.decalUvs[num + 2].y = GeometryDecal.decalVertices[num + 2].z + 0.5f;
								GeometryDecal.decalTriangles[num] = num;
								GeometryDecal.decalTriangles[num + 1] = num + 1;
								GeometryDecal.decalTriangles[num + 2] = num + 2;
								num += 3;
							}
						}
					}
				}
			}
		}
		Vector3[] array4 = new Vector3[num];
		Array.Copy(GeometryDecal.decalVertices, array4, num);
		Vector2[] array5 = new Vector2[num];
		Array.Copy(GeometryDecal.decalUvs, array5, num);
		int[] array6 = new int[num];
		Array.Copy(GeometryDecal.decalTriangles, array6, num);
		Mesh mesh = decalContainer.GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		mesh.vertices = array4;
		mesh.uv = array5;
		mesh.triangles = array6;
		mesh.RecalculateNormals();
	}
	private void Update()
	{
		if (this.lastPosition == base.transform.position && this.lastRotation == base.transform.rotation && this.lastLocalScale == base.transform.localScale)
		{
			return;
		}
		GameObject[] array = GeometryDecal.collectObjects(base.transform.position, base.transform.lossyScale.magnitude * 0.5f);
		GeometryDecal.constructDecal(base.gameObject, array);
		this.lastPosition = base.transform.position;
		this.lastRotation = base.transform.rotation;
		this.lastLocalScale = base.transform.localScale;
	}
	private static GameObject[] collectObjects(Vector3 position, float radius)
	{
		Collider[] array = Physics.OverlapSphere(position, radius);
		GeometryDecal.collectionMarker += 1u;
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < array.Length; i++)
		{
			DecalTarget component = array[i].gameObject.GetComponent<DecalTarget>();
			if (component != null && component.collectionAlgorithmMarker != GeometryDecal.collectionMarker)
			{
				component.collectionAlgorithmMarker = GeometryDecal.collectionMarker;
				list.Add(array[i].gameObject);
			}
		}
		return list.ToArray();
	}
	public static GameObject spawnDecal(Vector3 position, Quaternion rotation, Vector3 scale, Material material, Transform parent)
	{
		GameObject gameObject = new GameObject();
		gameObject.transform.position = position;
		gameObject.transform.rotation = rotation * Quaternion.Euler(-90f, 0f, 0f);
		gameObject.transform.localScale = scale;
		gameObject.AddComponent<MeshFilter>();
		gameObject.AddComponent<MeshRenderer>().material = material;
		GameObject[] array = GeometryDecal.collectObjects(position, scale.magnitude * 0.5f);
		GeometryDecal.constructDecal(gameObject, array);
		gameObject.transform.parent = parent;
		return gameObject;
	}
	public GameObject output;
	private Vector3 lastPosition;
	private Quaternion lastRotation;
	private Vector3 lastLocalScale;
	private const int MAXIMUM_DECAL_BASE = 32000;
	private static Vector3[] decalVertices = new Vector3[32000];
	private static Vector2[] decalUvs = new Vector2[32000];
	private static int[] decalTriangles = new int[96000];
	private static Vector3[] cropped = new Vector3[32];
	private static float[] scores = new float[32];
	private static uint collectionMarker = 0u;
}
public class HelpGlow : MonoBehaviour
{
	private void Update()
	{
		float num = Mathf.Clamp01((Time.time - CameraControls.hintHintTimestamp) * 2f - 60f);
		float num2 = 1f - Mathf.Clamp01(Time.time - CameraControls.hintHintTimestamp - 90f + 1f);
		float d = Mathf.Lerp(8f, 3f, (Time.time - CameraControls.hintHintTimestamp - 60f) * 0.05f);
		this.counter += d * Time.deltaTime;
		base.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, ((Mathf.Sin(this.counter) * 0.5f + 0.5f) * num * num2 * 0.85f));
	}
	private float counter;
}
public class ElementReference : MonoBehaviour
{
	public Element reference;
}
public class EnterSecret : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IEventSystemHandler, UnityEngine.EventSystems.IPointerUpHandler
{
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData pointerEventData)
	{
		if (Menu.isGameSolved())
		{
			this.pressDownTime = Time.time;
		}
	}
	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData pointerEventData)
	{
		this.pressDownTime = -1f;
	}
	private void Update()
	{
	}
	private float pressDownTime = -1f;
}
