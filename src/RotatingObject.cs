/*
 * Several small Unity components live here: UI image tinting and fading, a cloud save and
 * achievement bridge for Google Play Games, a runtime mesh decal builder, a timed hint glow, and a
 * press-time recorder. GameServices keeps all of its state in static fields. Its init must run
 * once, and its update must then be called repeatedly. That update first pulls the cloud save and
 * only then allows uploads. GeometryDecal gathers nearby objects that carry a DecalTarget, clips
 * their triangles to its unit box, and writes the result into its own mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Both components are looked up again every frame, so a Toggle or Image added later is picked up.
/// If either one is missing, the colour is left as it is.
/// </summary>
public class ColorToggleExt : MonoBehaviour
{
	public Color PressedColor;
	public Color NormalColor;
	private void Start()
	{
		// Applies NormalColor once at start, so the image shows the normal colour even when no
		// Toggle is present.
		UnityEngine.UI.Image image = transform.gameObject.GetComponent<UnityEngine.UI.Image>();
		if (image != null)
		{
			image.color = NormalColor;
		}
	}
	private void Update()
	{
		UnityEngine.UI.Toggle toggle = transform.gameObject.GetComponent<UnityEngine.UI.Toggle>();
		UnityEngine.UI.Image image = transform.gameObject.GetComponent<UnityEngine.UI.Image>();
		if (toggle != null && image != null)
		{
			if (toggle.isOn)
			{
				image.color = PressedColor;
				// Returning here keeps the NormalColor assignment below from overwriting the
				// pressed colour.
				return;
			}
			image.color = NormalColor;
		}
	}
}
/// <summary>
/// GeometryDecal stamps this with its current pass number. A target whose colliders overlap the
/// sphere more than once is therefore added only once per pass.
/// </summary>
public class DecalTarget : MonoBehaviour
{
	public uint collectionAlgorithmMarker;
}
/// <summary>
/// Each time the object is enabled, the image alpha drops to zero and Update moves it back to the
/// alpha captured in Awake at 6 units per second. For example, an original alpha of 0.8 is restored
/// after about 0.13 seconds.
/// </summary>
public class FadeInBackground : MonoBehaviour
{
	private void Awake()
	{
		this.targetImage = base.GetComponent<UnityEngine.UI.Image>();
		this.originalColor = this.targetImage.color;
	}
	private void OnEnable()
	{
		// The static flag skips exactly one fade, because it is cleared straight after the check,
		// whichever way the check went.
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
			// Only alpha is animated. Red, green and blue come from the captured colour, so any
			// other tint set on the image is replaced while the fade runs.
			this.targetImage.color = new Color(this.originalColor.r, this.originalColor.g, this.originalColor.b, Mathf.MoveTowards(this.targetImage.color.a, this.originalColor.a, Time.deltaTime * 6f));
		}
	}
	private UnityEngine.UI.Image targetImage;
	private Color originalColor;
	public static bool overrideDisableNextTransition;
}
/// <summary>
/// useGameServices is persisted as a uint and holds a GameServicesState. Every sign-in outcome
/// writes it and flushes the save, so the next launch knows whether to try an automatic login.
/// </summary>
public class GameServices
{
	public static void init()
	{
		if (GameServices.inited)
		{
			return;
		}
		GameServices.inited = true;
		// Saved games must be enabled in the client configuration, or the SavedGame calls in
		// update have nothing to open.
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build());
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();
		Debug.Log("Current state of GPGS usage: " + (GameServicesState)PlayerSave.current.useGameServices);
		if (PlayerSave.current.useGameServices == (uint)GameServicesState.Undecided || PlayerSave.current.useGameServices == (uint)GameServicesState.SignedIn)
		{
			Debug.Log("Trying to autologin to GPGS.");
			GameServices.LoginGooglePlay();
		}
	}
	public static void LoginGooglePlay()
	{
		// Success stores SignedIn and failure stores Declined. After a failure, init skips the
		// automatic login on later launches until LoginGooglePlay is called explicitly.
		Social.localUser.Authenticate(delegate(bool success)
		{
			if (success)
			{
				Debug.Log("Login successful!");
				PlayerSave.current.useGameServices = (uint)GameServicesState.SignedIn;
			}
			else
			{
				Debug.LogWarning("Failed to sign in with Google Play Games.");
				PlayerSave.current.useGameServices = (uint)GameServicesState.Declined;
			}
			PlayerSave.flush();
		});
	}
	public static void Logout()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		Debug.LogWarning("Logged out of GPG");
		PlayerSave.current.useGameServices = (uint)GameServicesState.Declined;
		PlayerSave.flush();
	}
	/// <summary>
	/// Does nothing unless the stored state is SignedIn. Opening and committing are asynchronous,
	/// so the flags below keep at most one load or save chain in flight.
	/// </summary>
	public static void update()
	{
		if (PlayerSave.current.useGameServices == (uint)GameServicesState.SignedIn)
		{
			// If the platform reports the user as signed out while the stored state says SignedIn,
			// the state is downgraded to Declined and no cloud work runs.
			if (!Social.localUser.authenticated)
			{
				Debug.LogWarning("the logout has been triggered from another part of te code.");
				PlayerSave.current.useGameServices = (uint)GameServicesState.Declined;
				PlayerSave.flush();
				return;
			}
			// The flag starts true, so the first signed-in update opens the cloud save for
			// loading. Clearing it means the load happens once per run.
			if (GameServices.requestRemoteSaveSignal)
			{
				GameServices.requestRemoteSaveSignal = false;
				// When the local and server copies conflict, the one with the longer play time is
				// chosen automatically.
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("Faraway.save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, new Action<GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata>(GameServices.OnSavedGameOpenedLoad));
			}
			// canSave starts false and becomes true only once the load chain finishes, whatever
			// its outcome. This ensures an upload never overwrites cloud data before that data has
			// been compared. Clearing it blocks further uploads until the write callback returns.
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
	/// <summary>
	/// Progress is always reported as 100, so each call unlocks the achievement outright. When not
	/// signed in, the call only logs.
	/// </summary>
	public static void saveAchievement(string achievementId)
	{
		Debug.Log("Reporting achievement: " + achievementId);
		if (PlayerSave.current.useGameServices == (uint)GameServicesState.SignedIn)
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
	/// <summary>
	/// The cloud copy is read only when its recorded play time exceeds the local one. For example,
	/// cloud 3600 s against local 1200 s loads the cloud data, while equal times keep the local
	/// save.
	/// </summary>
	private static void OnSavedGameOpenedLoad(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			if (game.TotalTimePlayed.TotalSeconds > PlayerSave.current.playTime)
			{
				Debug.Log("GameServices.OnSavedGameOpenedLoad attempting to read binary data");
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, new Action<GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, byte[]>(GameServices.OnSavedGameDataRead));
				// Returning without setting canSave leaves uploads blocked until
				// OnSavedGameDataRead finishes.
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
	/// <summary>
	/// On success the downloaded bytes replace the current PlayerSave through readSave. Either way,
	/// uploading is enabled afterwards.
	/// </summary>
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
	/// <summary>
	/// The metadata records dataToWriteToCloudPlayTime as played time, which the longest-playtime
	/// conflict rule later compares. canSave stays false on success until OnSavedGameWritten runs.
	/// </summary>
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
		// The pending bytes are dropped whether or not the open succeeded. update will not upload
		// again until other code assigns new data.
		GameServices.dataToWriteToCloud = null;
	}
	/// <summary>
	/// Every status re-enables saving, so a failed write does not stop later uploads.
	/// </summary>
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
	/// <summary>
	/// true until the one cloud load has been started.
	/// </summary>
	private static bool requestRemoteSaveSignal = true;
	private static bool canSave = false;
	/// <summary>
	/// Identifiers passed to saveAchievement.
	/// </summary>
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
	/// <summary>
	/// Set by other code. While it is non-null, update uploads it as soon as canSave allows.
	/// </summary>
	public static byte[] dataToWriteToCloud;
	/// <summary>
	/// Play time in seconds, attached to the upload as metadata.
	/// </summary>
	public static double dataToWriteToCloudPlayTime;
	private static bool inited = false;
}
/// <summary>
/// ExecuteInEditMode lets Update rebuild the decal while it is moved in the editor. The decal's
/// volume is its local unit cube from -0.5 to 0.5, with UVs taken from local x and z plus 0.5. This
/// maps the cube's footprint onto 0 to 1.
/// </summary>
[ExecuteInEditMode]
public class GeometryDecal : MonoBehaviour
{
	/// <summary>
	/// Takes the 2D cross product of each edge with the vector to P in the XZ plane. It returns
	/// true only when all three are non-negative, so points on an edge count as inside and only one
	/// winding order passes.
	/// </summary>
	private static bool InsideTriangleIgnoreY(Vector3 A, Vector3 B, Vector3 C, Vector3 P)
	{
		float bcX = C.x - B.x;
		float bcZ = C.z - B.z;
		float caX = A.x - C.x;
		float caZ = A.z - C.z;
		float abX = B.x - A.x;
		float abZ = B.z - A.z;
		float apX = P.x - A.x;
		float apZ = P.z - A.z;
		float bpX = P.x - B.x;
		float bpZ = P.z - B.z;
		float cpX = P.x - C.x;
		float cpZ = P.z - C.z;
		float crossBC = bcX * bpZ - bcZ * bpX;
		float crossAB = abX * apZ - abZ * apX;
		float crossCA = caX * cpZ - caZ * cpX;
		return crossBC >= 0f && crossCA >= 0f && crossAB >= 0f;
	}
	private static float DotIgnoreY(Vector3 A, Vector3 B)
	{
		return A.x * B.x + A.z * B.z;
	}
	/// <summary>
	/// Solves p0 + t(p1 − p0) = p2 + s(p3 − p2) in XZ, and returns a hit only when both s and t lie
	/// in [0, 1]. Y is interpolated along the first segment. For example, (0,0,0)-(2,0,0) against
	/// (1,0,−1)-(1,0,1) gives s = t = 0.5 and a hit at (1,0,0). Parallel segments give a zero
	/// denominator, whose infinite or NaN results fail the range test.
	/// </summary>
	private static bool LineIntersectionIgnoreY(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, out Vector3 intersection)
	{
		float seg1X = p1.x - p0.x;
		float seg1Z = p1.z - p0.z;
		float seg1Y = p1.y - p0.y;
		float seg2X = p3.x - p2.x;
		float seg2Z = p3.z - p2.z;
		float s = (-seg1Z * (p0.x - p2.x) + seg1X * (p0.z - p2.z)) / (-seg2X * seg1Z + seg1X * seg2Z);
		float t = (seg2X * (p0.z - p2.z) - seg2Z * (p0.x - p2.x)) / (-seg2X * seg1Z + seg1X * seg2Z);
		if (s >= 0f && s <= 1f && t >= 0f && t <= 1f)
		{
			intersection = new Vector3(p0.x + t * seg1X, p0.y + t * seg1Y, p0.z + t * seg1Z);
			return true;
		}
		intersection = Vector3.zero;
		return false;
	}
	/// <summary>
	/// Solves the plane equation n·p + d = 0 for y at the point's x and z. The result is finite
	/// only when normal.y is non-zero.
	/// </summary>
	private static Vector3 pointOnAPlaneWithSampledY(Vector3 point, Plane plane)
	{
		float y = -(plane.normal.z * point.z + plane.distance + plane.normal.x * point.x) / plane.normal.y;
		return new Vector3(point.x, y, point.z);
	}
	/// <summary>
	/// The static buffers are shared by every decal and reused on each build, so builds must run
	/// one at a time. One decal holds at most 32000 vertices.
	/// </summary>
	private static void constructDecal(GameObject decalContainer, GameObject[] objects)
	{
		Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		int vertexCount = 0;
		// Only the XZ corners of the box footprint matter here. The y of each corner is replaced
		// before it is stored.
		Vector3[] squareCorners = new Vector3[]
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
				// Maps the target mesh's local space into the decal's local space. The clipping
				// box is then always the unit cube, whatever the decal's scale or rotation.
				Matrix4x4 toDecalSpace = decalContainer.transform.worldToLocalMatrix * gameObject.transform.localToWorldMatrix;
				for (int j = 0; j < triangles.Length; j += 3)
				{
					Vector3[] triangle = new Vector3[]
					{
						toDecalSpace.MultiplyPoint3x4(vertices[triangles[j]]),
						toDecalSpace.MultiplyPoint3x4(vertices[triangles[j + 1]]),
						toDecalSpace.MultiplyPoint3x4(vertices[triangles[j + 2]])
					};
					Vector3[] triangleNormals = new Vector3[]
					{
						toDecalSpace.MultiplyVector(normals[triangles[j]]),
						toDecalSpace.MultiplyVector(normals[triangles[j + 1]]),
						toDecalSpace.MultiplyVector(normals[triangles[j + 2]])
					};
					// Triangles fully inside the box are copied unchanged, three new vertices
					// each.
					if (bounds.Contains(triangle[0]) && bounds.Contains(triangle[1]) && bounds.Contains(triangle[2]))
					{
						GeometryDecal.decalVertices[vertexCount] = triangle[0] + triangleNormals[0] * 0f;
						GeometryDecal.decalVertices[vertexCount + 1] = triangle[1] + triangleNormals[1] * 0f;
						GeometryDecal.decalVertices[vertexCount + 2] = triangle[2] + triangleNormals[2] * 0f;
						GeometryDecal.decalUvs[vertexCount].x = triangle[0].x + 0.5f;
						GeometryDecal.decalUvs[vertexCount].y = triangle[0].z + 0.5f;
						GeometryDecal.decalUvs[vertexCount + 1].x = triangle[1].x + 0.5f;
						GeometryDecal.decalUvs[vertexCount + 1].y = triangle[1].z + 0.5f;
						GeometryDecal.decalUvs[vertexCount + 2].x = triangle[2].x + 0.5f;
						GeometryDecal.decalUvs[vertexCount + 2].y = triangle[2].z + 0.5f;
						GeometryDecal.decalTriangles[vertexCount] = vertexCount;
						GeometryDecal.decalTriangles[vertexCount + 1] = vertexCount + 1;
						GeometryDecal.decalTriangles[vertexCount + 2] = vertexCount + 2;
						vertexCount += 3;
					}
					else if (!(triangle[0].y < -0.5f) && !(triangle[1].y < -0.5f) && !(triangle[2].y < -0.5f) && !(triangle[0].y > 0.5f) && !(triangle[1].y > 0.5f) && !(triangle[2].y > 0.5f))
					{
						// Reached only when all three vertices lie within the box's height but at
						// least one lies outside its XZ square. Triangles reaching above or below
						// the box are dropped entirely.
						int croppedCount = 0;
						Plane plane = new Plane(triangle[0], triangle[1], triangle[2]);
						for (int k = 0; k < 4; k++)
						{
							// The vertices are passed in 0, 2, 1 order to match the winding that
							// InsideTriangleIgnoreY accepts. Square corners inside the triangle
							// are lifted onto the triangle's plane.
							if (GeometryDecal.InsideTriangleIgnoreY(triangle[0], triangle[2], triangle[1], squareCorners[k]))
							{
								GeometryDecal.cropped[croppedCount++] = GeometryDecal.pointOnAPlaneWithSampledY(squareCorners[k], plane);
							}
						}
						// When all four corners lie inside the triangle, the square alone is the
						// clipped shape and the edge work is skipped.
						if (croppedCount < 4)
						{
							// Each triangle edge adds its start vertex if that vertex is inside
							// the box, then the edge's crossings with the square's sides.
							for (int l = 0; l < 3; l++)
							{
								Vector3 edgeStart = triangle[l];
								Vector3 edgeEnd = triangle[(l + 1) % 3];
								Vector3 edge = edgeEnd - edgeStart;
								if (bounds.Contains(edgeStart))
								{
									GeometryDecal.cropped[croppedCount++] = edgeStart;
								}
								int edgeHits = 0;
								Vector3 hit = Vector3.zero;
								for (int m = 0; m < 4; m++)
								{
									Vector3 squareEdgeStart = squareCorners[m];
									Vector3 squareEdgeEnd = squareCorners[(m + 1) % 4];
									if (GeometryDecal.LineIntersectionIgnoreY(edgeStart, edgeEnd, squareEdgeStart, squareEdgeEnd, out hit))
									{
										if (edgeHits == 0)
										{
											GeometryDecal.cropped[croppedCount++] = hit;
											edgeHits++;
										}
										else
										{
											// A second crossing is ordered by distance along the
											// edge from its start. For an edge from x=−1 to x=1
											// that first finds the hit at 0.5 and then the hit at
											// −0.5, the dots are 3 and 1, so the two are swapped
											// to put −0.5 first.
											Vector3 toLastCropped = GeometryDecal.cropped[croppedCount - 1] - edgeStart;
											Vector3 toHit = hit - edgeStart;
											if (GeometryDecal.DotIgnoreY(edge, toLastCropped) < GeometryDecal.DotIgnoreY(edge, toHit))
											{
												GeometryDecal.cropped[croppedCount++] = hit;
											}
											else
											{
												Vector3 lastCropped = GeometryDecal.cropped[croppedCount - 1];
												GeometryDecal.cropped[croppedCount - 1] = hit;
												GeometryDecal.cropped[croppedCount++] = lastCropped;
											}
											edgeHits++;
										}
									}
								}
							}
						}
						// Points are sorted by their angle around the centroid in XZ using
						// insertion sort. This gives polygon order for the convex clipped region.
						Vector3 center = Vector3.zero;
						for (int n = 0; n < croppedCount; n++)
						{
							center += GeometryDecal.cropped[n];
						}
						center /= (float)croppedCount;
						for (int n = 0; n < croppedCount; n++)
						{
							GeometryDecal.scores[n] = Mathf.Atan2(GeometryDecal.cropped[n].x - center.x, GeometryDecal.cropped[n].z - center.z);
						}
						for (int p = 1; p < croppedCount; p++)
						{
							for (int q = p; q > 0 && GeometryDecal.scores[q] < GeometryDecal.scores[q - 1]; q--)
							{
								float swapScore = GeometryDecal.scores[q - 1];
								GeometryDecal.scores[q - 1] = GeometryDecal.scores[q];
								GeometryDecal.scores[q] = swapScore;
								Vector3 swapPoint = GeometryDecal.cropped[q - 1];
								GeometryDecal.cropped[q - 1] = GeometryDecal.cropped[q];
								GeometryDecal.cropped[q] = swapPoint;
							}
						}
						// Fan triangulation around the last point. For example, five points give
						// triangles (0,1,4), (1,2,4) and (2,3,4). With fewer than three points
						// nothing is emitted.
						if (croppedCount >= 3)
						{
							for (int f = 0; f < croppedCount - 2; f++)
							{
								GeometryDecal.decalVertices[vertexCount] = GeometryDecal.cropped[f] + plane.normal * 0f;
								GeometryDecal.decalVertices[vertexCount + 1] = GeometryDecal.cropped[f + 1] + plane.normal * 0f;
								GeometryDecal.decalVertices[vertexCount + 2] = GeometryDecal.cropped[croppedCount - 1] + plane.normal * 0f;
								GeometryDecal.decalUvs[vertexCount].x = GeometryDecal.decalVertices[vertexCount].x + 0.5f;
								GeometryDecal.decalUvs[vertexCount].y = GeometryDecal.decalVertices[vertexCount].z + 0.5f;
								GeometryDecal.decalUvs[vertexCount + 1].x = GeometryDecal.decalVertices[vertexCount + 1].x + 0.5f;
								GeometryDecal.decalUvs[vertexCount + 1].y = GeometryDecal.decalVertices[vertexCount + 1].z + 0.5f;
								GeometryDecal.decalUvs[vertexCount + 2].x = GeometryDecal.decalVertices[vertexCount + 2].x + 0.5f;
								GeometryDecal.decalUvs[vertexCount + 2].y = GeometryDecal.decalVertices[vertexCount + 2].z + 0.5f;
								GeometryDecal.decalTriangles[vertexCount] = vertexCount;
								GeometryDecal.decalTriangles[vertexCount + 1] = vertexCount + 1;
								GeometryDecal.decalTriangles[vertexCount + 2] = vertexCount + 2;
								vertexCount += 3;
							}
						}
					}
				}
			}
		}
		// Copies exactly the used part of the shared buffers. Indices match vertex order because
		// every triangle got its own three vertices.
		Vector3[] meshVertices = new Vector3[vertexCount];
		Array.Copy(GeometryDecal.decalVertices, meshVertices, vertexCount);
		Vector2[] meshUvs = new Vector2[vertexCount];
		Array.Copy(GeometryDecal.decalUvs, meshUvs, vertexCount);
		int[] meshTriangles = new int[vertexCount];
		Array.Copy(GeometryDecal.decalTriangles, meshTriangles, vertexCount);
		// MeshFilter.mesh gives this object its own mesh instance, so clearing it does not touch a
		// shared asset.
		Mesh mesh = decalContainer.GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		mesh.vertices = meshVertices;
		mesh.uv = meshUvs;
		mesh.triangles = meshTriangles;
		mesh.RecalculateNormals();
	}
	/// <summary>
	/// Rebuilds only when position, rotation or local scale changed. The default zero quaternion in
	/// lastRotation never equals a real rotation, so the first Update always builds.
	/// </summary>
	private void Update()
	{
		if (this.lastPosition == base.transform.position && this.lastRotation == base.transform.rotation && this.lastLocalScale == base.transform.localScale)
		{
			return;
		}
		// Half the scale's diagonal length covers the box's corners. For example, unit scale gives
		// √3/2 ≈ 0.866.
		GameObject[] targets = GeometryDecal.collectObjects(base.transform.position, base.transform.lossyScale.magnitude * 0.5f);
		GeometryDecal.constructDecal(base.gameObject, targets);
		this.lastPosition = base.transform.position;
		this.lastRotation = base.transform.rotation;
		this.lastLocalScale = base.transform.localScale;
	}
	/// <summary>
	/// Raising the marker on each call makes stamps left by earlier passes stale. A target is
	/// therefore added again on every new pass, but only once within a pass.
	/// </summary>
	private static GameObject[] collectObjects(Vector3 position, float radius)
	{
		Collider[] colliders = Physics.OverlapSphere(position, radius);
		GeometryDecal.collectionMarker += 1u;
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < colliders.Length; i++)
		{
			DecalTarget target = colliders[i].gameObject.GetComponent<DecalTarget>();
			if (target != null && target.collectionAlgorithmMarker != GeometryDecal.collectionMarker)
			{
				target.collectionAlgorithmMarker = GeometryDecal.collectionMarker;
				list.Add(colliders[i].gameObject);
			}
		}
		return list.ToArray();
	}
	/// <summary>
	/// The spawned object gets only a mesh filter and renderer, so it is built once and not rebuilt
	/// when moved.
	/// </summary>
	public static GameObject spawnDecal(Vector3 position, Quaternion rotation, Vector3 scale, Material material, Transform parent)
	{
		GameObject gameObject = new GameObject();
		gameObject.transform.position = position;
		// The extra −90° turn about x points the box's local y axis, which is the height that
		// clipping tests against, along the given rotation's −z axis.
		gameObject.transform.rotation = rotation * Quaternion.Euler(-90f, 0f, 0f);
		gameObject.transform.localScale = scale;
		gameObject.AddComponent<MeshFilter>();
		gameObject.AddComponent<MeshRenderer>().material = material;
		GameObject[] targets = GeometryDecal.collectObjects(position, scale.magnitude * 0.5f);
		GeometryDecal.constructDecal(gameObject, targets);
		// The object is parented only after building. Its mesh is in its own local space, so the
		// result does not depend on the parent.
		gameObject.transform.parent = parent;
		return gameObject;
	}
	public GameObject output;
	private Vector3 lastPosition;
	private Quaternion lastRotation;
	private Vector3 lastLocalScale;
	private const int MAXIMUM_DECAL_BASE = 32000;
	private static Vector3[] decalVertices = new Vector3[MAXIMUM_DECAL_BASE];
	private static Vector2[] decalUvs = new Vector2[MAXIMUM_DECAL_BASE];
	private static int[] decalTriangles = new int[96000];
	private static Vector3[] cropped = new Vector3[32];
	private static float[] scores = new float[32];
	private static uint collectionMarker = 0u;
}
/// <summary>
/// All timing is relative to CameraControls.hintHintTimestamp. The glow fades in between 30 and
/// 30.5 s, pulses at 8 rad/s until 60 s, slows to 3 rad/s by 80 s, and fades out between 89 and 90
/// s. Its peak alpha is 0.85.
/// </summary>
public class HelpGlow : MonoBehaviour
{
	private void Update()
	{
		float fadeIn = Mathf.Clamp01((Time.time - CameraControls.hintHintTimestamp) * 2f - 60f);
		float fadeOut = 1f - Mathf.Clamp01(Time.time - CameraControls.hintHintTimestamp - 90f + 1f);
		float pulseSpeed = Mathf.Lerp(8f, 3f, (Time.time - CameraControls.hintHintTimestamp - 60f) * 0.05f);
		// Accumulating the phase keeps the sine continuous while pulseSpeed changes.
		this.pulsePhase += pulseSpeed * Time.deltaTime;
		base.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, ((Mathf.Sin(this.pulsePhase) * 0.5f + 0.5f) * fadeIn * fadeOut * 0.85f));
	}
	private float pulsePhase;
}
public class ElementReference : MonoBehaviour
{
	public Element reference;
}
/// <summary>
/// Records when a press starts, but only once Menu.isGameSolved() is true. Releasing always clears
/// the record.
/// </summary>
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
	/// <summary>
	/// −1 means no press is being tracked.
	/// </summary>
	private float pressDownTime = -1f;
}
