/*
 * Downloads the content files listed in a remote table-of-contents JSON into the app's temporary
 * cache folder, and tracks each file's state and timestamps in a dictionary keyed by file name. At
 * startup, Awake seeds that dictionary from persisted timestamps and then fetches TOC.json from a
 * CDN base URI chosen by the app's bundle identifier. OnManifestDownloaded turns each valid entry
 * into a download URI and server timestamp and adds it to a queue. ProcessDownloadQueue starts one
 * DoDownload coroutine at a time, guarded by IsDownloading, and each DoDownload chains to the next
 * item when it finishes. Callers read results through GetLocalPath and GetFileInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace QuameVio.ServerService
{
	/// <summary>
	/// One instance is built by CreateInstance before the first scene loads, and it lives on a
	/// GameObject that survives scene changes.
	/// </summary>
	public class SonyDownloadManager : MonoBehaviour, IDownloadManager, IService
	{
		// Serializable structs to parse the CDN Content TOC json file
		[System.Serializable]
		public struct TocResponse
		{
			/// <summary>
			/// The coroutine treats a null list as a response without a TOC key and reports
			/// failure.
			/// </summary>
			public List<TocElement> TOC;
		}

		[System.Serializable]
		public struct TocElement
		{
			public string CDNURL;
			public string fileName;
			/// <summary>
			/// Holds whole seconds since the Unix epoch as text, which OnManifestDownloaded parses
			/// with Convert.ToInt32; non-numeric or out-of-range text throws there.
			/// </summary>
			public string lastModifiedOn;
		}

		/// <summary>
		/// Assigned by CreateInstance, typed as the interface so callers do not depend on this
		/// class.
		/// </summary>
		public static IDownloadManager Instance;

		/// <summary>
		/// Keeps each file's last known server timestamp across sessions; it is read when the
		/// dictionary is seeded and written after every successful save.
		/// </summary>
		FileTimestamps FileTimestamps;

		/// <summary>
		/// Set by DoDownload while a file is being handled; while it is true, ProcessDownloadQueue
		/// does not start another download.
		/// </summary>
		private bool IsDownloading
		{
			get;
			set;
		}

		/// <summary>
		/// Every update stores the value returned by a Set or Change method back under the same
		/// key, so reads after an update see the new state.
		/// </summary>
		protected Dictionary<string, FileInfo> m_fileInfoDictionary = new Dictionary<string, FileInfo>();
		/// <summary>
		/// First-in, first-out: ProcessDownloadQueue always takes item 0, and failed downloads are
		/// appended at the end.
		/// </summary>
		protected List<QueuedDownloadInfo> m_downloadQueue = new List<QueuedDownloadInfo>();

		public SonyDownloadManager()
		{
		}

		/// <summary>
		/// Returns null for the common id and for unknown ids, and GetUrlsFromCDNCoroutine then
		/// stops before any request is made.
		/// </summary>
		private string serverUri
		{
			get {
				switch (Application.bundleIdentifier)
				{ 
				case "com.tictocgames.smurfs":
				case "com.sonypicturestelevision.smurfslostvillage":
					return "https://cdn.gamecontent.example/games/smurfs/en-us/content/prod/";
				case "com.tictocgames.emojipop":
				case "com.sonypicturestelevision.emojigame":
					return "https://cdn.gamecontent.example/games/emoji/en-us/content/prod/";
				case "com.tictocgames.common":
					LogIt.Warn(this, string.Format("No CDN available for {0}", "com.tictocgames.common"));
					return null;
                default:
					LogIt.Error(this, "Unrecognized bundle id. Returning a bad URI.");
					return null;
                }
			}
		}

		/// <summary>
		/// The timestamps must be initialised before the dictionary is seeded, because seeding
		/// reads them, and the manifest fetch comes last so its entries update entries that were
		/// already seeded.
		/// </summary>
		void Awake()
		{
			this.FileTimestamps = new FileTimestamps();
			this.FileTimestamps.Initialize();

			InitializeFileInfoDictionary();

			StartCoroutine(GetUrlsFromCDNCoroutine(this.OnManifestDownloaded));
		}


		private void InitializeFileInfoDictionary()
		{
			if (this.FileTimestamps == null)
			{
				LogIt.Error(this, "FileTimestamps should exist.");
				return;
			}

			List<string> filenames = this.FileTimestamps.GetFilenames();
			foreach (string filename in filenames)
			{
				DateTimeOffset lastKnownDate = this.FileTimestamps.GetTimestamp(filename);

				// A seeded entry has no download URI and uses the stored timestamp as both its
				// server and client time, so until the manifest supplies a newer server time,
				// DoDownload sees the local copy as current.
				FileInfo newFileInfo = new FileInfo(filename, null, GenerateLocalPath(filename), FileStateEnum.UnverifiedLocal,
					lastKnownDate, lastKnownDate, -1, -1);
				
				this.m_fileInfoDictionary[filename] = newFileInfo;
			}
		}


		/// <summary>
		/// Null or empty names log an error and count as unknown.
		/// </summary>
		public bool HasFileInfo(string filenameWithExtension)
		{
			if (!string.IsNullOrEmpty(filenameWithExtension))
			{
				return this.m_fileInfoDictionary.ContainsKey(filenameWithExtension);
			}

			LogIt.Error(this, "Cannot check for FileInfo of a null or empty filename.");
			return false;
		}


		/// <summary>
		/// Returns a path only for entries in the Ready or UnverifiedLocal state whose file exists
		/// on disk; entries in any other state, such as Downloading, give null without logging.
		/// </summary>
		public string GetLocalPath(string filenameWithExtension)
		{
			if (string.IsNullOrEmpty(filenameWithExtension))
			{
				LogIt.Error(this, "Cannot get the local path of a null or empty filename");
				return null;
			}

			FileInfo thisFile = new FileInfo();
			if (this.m_fileInfoDictionary.TryGetValue(filenameWithExtension, out thisFile))
			{
				if (thisFile.FileState == FileStateEnum.Ready ||
					thisFile.FileState == FileStateEnum.UnverifiedLocal)
				{
					if (File.Exists(thisFile.LocalPath))
					{
						return thisFile.LocalPath;
					}
					else
					{
						string statusString = filenameWithExtension + " has not been downloaded to the local device.";
						if (Application.isEditor)
						{
							LogIt.Warn(this, statusString);
						}
						else
						{
							LogIt.Error(this, statusString);
						}

						return null;
					}
				}
			}
			
			return null;
		}


		/// <summary>
		/// On a miss this returns a default FileInfo rather than null, so callers must check
		/// HasFileInfo first to tell the two apart.
		/// </summary>
		public FileInfo GetFileInfo(string filenameWithExtension)
		{
			FileInfo returnedFile = new FileInfo();


			if (string.IsNullOrEmpty(filenameWithExtension))
			{
				LogIt.Error(this, "Cannot GetFileInfo of a null or empty filename.");
				return returnedFile;
			}

			if (this.m_fileInfoDictionary.TryGetValue(filenameWithExtension, out returnedFile))
			{
				return returnedFile;
			}

			LogIt.Error(this, "Cannot find FileInfo for " + filenameWithExtension);
			return returnedFile;
		}


		private string GetLocalStoragePath() {
			return Application.temporaryCachePath + "/";
		}

		private string GenerateLocalPath(string filenameWithExtension) {

			return GetLocalStoragePath() + filenameWithExtension;

		}

		/// <summary>
		/// Rejects manifest names that resolve outside the cache folder: "../x.bin" resolves above
		/// the folder and fails the StartsWith test, and a name that resolves to the folder itself
		/// fails the length test.
		/// </summary>
		private bool IsInsideLocalStorage(string filenameWithExtension)
		{
			try
			{
				string basePath = Path.GetFullPath(GetLocalStoragePath());
				if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				{
					// The trailing separator stops a sibling folder whose name merely begins with
					// the cache folder's name from passing the prefix test.
					basePath += Path.DirectorySeparatorChar;
				}
				string fullPath = Path.GetFullPath(GenerateLocalPath(filenameWithExtension));
				return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
			}
			catch (Exception)
			{
				// GetFullPath throws on malformed names, such as ones with invalid characters, and
				// those names are treated as outside.
				return false;
			}
		}
		
		/// Fetches all file URLs within the CDN Content directory
		private IEnumerator GetUrlsFromCDNCoroutine(Action<bool, TocElement[]> callback)
		{
			if (string.IsNullOrEmpty(this.serverUri))
			{
				LogIt.Error(this, "Missing serverUri. DownloadManager will not be downloading anything.");
				yield break;
			}

			// The manifest is always named TOC.json and sits directly under the base URI.
			string contentUri = this.serverUri + "TOC.json";

			WWW request = new WWW(contentUri);
			yield return request;
			if (!String.IsNullOrEmpty(request.error)) {
				// Errors are logged only when the device has network access, so an offline start
				// does not log one; the callback still receives false.
				if (Application.internetReachability != NetworkReachability.NotReachable) {
					LogIt.Error(this, "Url: " + contentUri + " Failed to download CDN manifest. Error: " + request.error);
				}
				if (callback != null) {
					callback(false, null);
				}
				request.Dispose();
				yield break;
			}


			if (string.IsNullOrEmpty(request.text))
			{
				LogIt.Error(this, "ToC response error: response text is either empty or null.");
				if (callback != null)
				{
					callback(false, null);
				}
				request.Dispose();
				yield break;
			}


			TocResponse response;
			try
			{
				// JsonUtility throws on malformed JSON; the catch leaves an empty response whose
				// null TOC falls through to the failure branch below.
				response = JsonUtility.FromJson<TocResponse>(request.text);
			}
			catch (Exception ex)
			{
				LogIt.Error(this, "Unable to parse TOC json. Received " + ex + ": " + ex.Message);
				response = new TocResponse();
			}

			if (response.TOC != null)
			{
				List<TocElement> elements = response.TOC;
				if (callback != null)
				{
					callback(true, elements.ToArray());
				}
				request.Dispose();
				yield break;
			}


			if (callback != null)
			{
				Debug.LogError("ToC response does not contain TOC key.");

				request.Dispose();
				callback(false, null);
				yield break;
			}
			else
			{
				Debug.LogError("Callback not registered.");
			}

		}

		/// <summary>
		/// Runs once before the first scene loads. If an instance already exists it logs an error
		/// but still builds a new one and replaces the reference.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void CreateInstance()
		{
			if (Instance != null)
			{
				LogIt.Error("BaseDownloadManager", "Instance already exists");
			}
			var dmGameObject = new GameObject("BaseDownloadManager");
			Instance = dmGameObject.AddComponent<SonyDownloadManager>();
			DontDestroyOnLoad(dmGameObject);
		}
		

		private void OnManifestDownloaded(bool success, TocElement[] toc)
		{
			if (success)
			{
				if (toc == null)
				{
					LogIt.Error(this, "OnManifestDownloaded received success but no toc");
					return;
				}

				// An entry missing its URL, file name or timestamp is skipped, and the rest of the
				// manifest is still processed.
				for (int i = 0; i < toc.Length; ++i)
				{
					if (string.IsNullOrEmpty(toc[i].CDNURL)
					   || string.IsNullOrEmpty(toc[i].fileName)
					   || string.IsNullOrEmpty(toc[i].lastModifiedOn))
					{
						LogIt.Error(this, "Missing data from the toc");
						continue;
					}

					string newDownloadUri = toc[i].CDNURL;
					LogIt.Log("**** DownloadManager fetching file - " + newDownloadUri);

					string filename = toc[i].fileName;

					if (string.IsNullOrEmpty(filename))
					{
						LogIt.Error(this, "Manifest has a null or empty filename");
					}
					else if (!IsInsideLocalStorage(filename))
					{
						LogIt.Error(this, "Manifest filename resolves outside the local storage folder: " + filename);
					}
					else
					{
						// An entry that was seeded at startup is kept as it is; only names not yet
						// known get a new NotQueued entry.
						CreateFileInfo(filename);

						// For example, "3600" becomes the epoch plus one hour, and this server
						// time is what DoDownload compares against the client time.
						int convertedServerUtcTimes = System.Convert.ToInt32(toc[i].lastModifiedOn);
						DateTimeOffset newTimestamp =  ConvertServerUtcSeconds(convertedServerUtcTimes);

						m_fileInfoDictionary[filename] = m_fileInfoDictionary[filename].SetDownloadUri(newDownloadUri)
							                                                           .SetServerModifiedTimestamp(newTimestamp);

						// Manifest downloads are queued with no callback and without forcing, so a
						// current local copy is kept.
						m_downloadQueue.Add(QueuedDownloadInfo.GetInstance(filename, null, false));
					}
				}
			}
			else
			{
				LogIt.Log(this, "Unable to get TOC");
			}
			// Runs on failure as well, so anything already in the queue is still processed.
			ProcessDownloadQueue();
		}

		private DateTimeOffset ConvertServerUtcSeconds(int secondsSinceNinteenSeventy)
        {
			// Zero yields the epoch itself; adding a zero span would give the same result.
			DateTimeOffset tmpUtc = new DateTimeOffset(1970, 1, 1, 0, 0, 0, new TimeSpan(0));
			if(secondsSinceNinteenSeventy != 0)
            {
				tmpUtc += new TimeSpan(0, 0, 0, secondsSinceNinteenSeventy);
			}
			return tmpUtc;
		}

		private void ProcessDownloadQueue()
		{
			if (!this.IsDownloading && this.m_downloadQueue.Count > 0)
			{
				// StartCoroutine runs DoDownload up to its first yield at once, so for a known
				// file IsDownloading is already true before the head item is removed.
				StartCoroutine(DoDownload(this.m_downloadQueue[0].m_fileName, this.m_downloadQueue[0].m_callback, this.m_downloadQueue[0].m_forceRedownload));
				this.m_downloadQueue.RemoveAt(0);
			}
		}
		
		
		private IEnumerator DoDownload(string fileNameWithExt, Action<bool, string> callback, bool forceRedownload)
		{
			if (!this.m_fileInfoDictionary.ContainsKey(fileNameWithExt))
			{
				LogIt.Error(this, "cannot find file info for " + fileNameWithExt);

				// An unknown name is dropped and not re-queued; the short wait comes before the
				// next item starts.
				yield return new WaitForSeconds(0.5f);

				ProcessDownloadQueue();
				yield break;
			}

			if (this.m_fileInfoDictionary[fileNameWithExt].FileState == FileStateEnum.Queued)
			{
				// A file in the Queued state is skipped without being re-added to the queue.
				yield return new WaitForSeconds(0.5f);
				ProcessDownloadQueue();
				yield break;

			}

			// Make sure no other downloads take place while processing this one
			this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].SetState(FileStateEnum.Processing);
			// Cleared again on every exit path except a write failure, and then set false just
			// before ProcessDownloadQueue runs.
			this.IsDownloading = true;


			//update file data from local if it exists
			this.GetLocalFileInfo(fileNameWithExt);

			// First we check that we should download the file to begin with.
			bool shouldDownload = true;
			// Do we already have the file downloaded to this device?
			if (File.Exists(this.m_fileInfoDictionary[fileNameWithExt].LocalPath))
			{
				// Do not re-download the asset if we already have it downloaded locally.
				shouldDownload = false;

				// ...unless the local file is empty
				if (this.m_fileInfoDictionary[fileNameWithExt].FileSizeOnClient == 0)
				{
					// A zero-length local file counts as missing.
					shouldDownload = true;
				}

				// ...or if the dates between the last-known server version and local version do not match
				DateTimeOffset serverDate = this.m_fileInfoDictionary[fileNameWithExt].LastModifiedOnServer;
				if (serverDate == default(DateTimeOffset))
				{
					// This shouldn't get here because we set default timestamps for every known file on init
					LogIt.Error(this, "Why is server timestamp " + default(DateTimeOffset).ToString());
					shouldDownload = true;
				}

				// We'll download the latest if the client's timestamp doesn't match the server's, because that means our local copy is outdated
				if (serverDate != this.m_fileInfoDictionary[fileNameWithExt].LastModifiedOnClient)
				{
					// Example: the manifest gave server time T2 while the stored client time is
					// T1, so the copy is stale and is fetched again. A seeded entry with no
					// manifest update has equal times and is kept.
					shouldDownload = true;
				}
			}

			if (forceRedownload)
			{
				// Forcing overrides every check above, including when a current local copy exists.
				shouldDownload = true;
			}


			// --------------------------------------------------------
			// 2) If we should download the file,
			// --------------------------------------------------------
			if (shouldDownload)
			{
				WWW wwwRef = null;
				bool wwwError = false;
				string errorText = string.Empty;

				if (string.IsNullOrEmpty(this.m_fileInfoDictionary[fileNameWithExt].DownloadUri))
				{
					wwwError = true;
					// A missing URI takes the same path as a network error, so the entry is
					// re-queued and tried again after the retry delay.
					errorText = "Invalid Download URL.";
				}
				else
				{
					// Fetch the resource from the CDN.
					this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].SetState(FileStateEnum.Downloading);
					
					wwwRef = new WWW(this.m_fileInfoDictionary[fileNameWithExt].DownloadUri);
					wwwRef.threadPriority = ThreadPriority.Low;

					yield return wwwRef;

					wwwError = !String.IsNullOrEmpty(wwwRef.error);
					if (wwwError) {
						errorText = wwwRef.error;
					}

				}

				if (!wwwError)
				{
					// The old file is deleted first because FileMode.CreateNew below throws if the
					// file still exists.
					File.Delete(this.m_fileInfoDictionary[fileNameWithExt].LocalPath);
					yield return new WaitForEndOfFrame();

					// Writing one chunk per frame spreads disk work out: 70000 bytes are written
					// as 32768, 32768 and 4464 bytes over three frames. A zero-byte body runs the
					// loop once and writes nothing.
					int bytesPerFrame = 32768; // 0x8000
					this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].SetState(FileStateEnum.SavingLocally);
					FileStream fileStream = new FileStream(this.m_fileInfoDictionary[fileNameWithExt].LocalPath, FileMode.CreateNew);

					int numberOfBytes = wwwRef.bytes.Length;
					int currentBytes = 0;

					do
					{
						int bytes_to_write = bytesPerFrame;
						if (currentBytes + bytes_to_write > numberOfBytes)
						{
							bytes_to_write = numberOfBytes - currentBytes;
						}

						try
						{
							// Only an IOException ends the loop early; the callback then receives
							// false and no timestamp is recorded.
							fileStream.Write(wwwRef.bytes, currentBytes, bytes_to_write);
						}
						catch (IOException)
						{
							// Fail immediately if we can't write the file
							fileStream.Close();
							fileStream.Dispose();
							if (callback != null)
							{
								callback(false, null);
							}
							this.IsDownloading = false;
							yield break;
						}

						// Advances by the full chunk size, so on the last chunk the count can pass
						// the total, which ends the loop.
						currentBytes += bytesPerFrame;

						yield return new WaitForEndOfFrame();

					} while (currentBytes < numberOfBytes);


					fileStream.Close();
					fileStream.Dispose();

					FileInfo fileInfoToUpdate = this.m_fileInfoDictionary[fileNameWithExt];
					// Setting the client time equal to the server time makes the staleness check
					// match on later runs, until the manifest reports a newer server time.
					fileInfoToUpdate = fileInfoToUpdate.SetClientModified(fileInfoToUpdate.LastModifiedOnServer).SetState(FileStateEnum.Ready);


					this.m_fileInfoDictionary[fileNameWithExt] = fileInfoToUpdate;

					// Persisted so that the next launch seeds this file with the new time.
					this.FileTimestamps.SetTimestamp(fileInfoToUpdate.Filename, fileInfoToUpdate.LastModifiedOnServer);

					this.m_fileInfoDictionary[fileNameWithExt] = fileInfoToUpdate;

					if (callback != null)
					{
						callback(true, this.m_fileInfoDictionary[fileNameWithExt].LocalPath);
					}
				}
				else
				{
					// WWW was in error
					yield return new WaitForSeconds(0.5f);
					
					//mark the file as unverified if it exists locally, otherwise as not downloaded, then re-queue the request
					if (File.Exists(this.m_fileInfoDictionary[fileNameWithExt].LocalPath))
					{
						// An existing older copy stays usable through GetLocalPath because
						// UnverifiedLocal counts as available.
						this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].SetState(FileStateEnum.UnverifiedLocal);
					}
					else
					{
						this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].SetState(FileStateEnum.NotQueued);
					}
					
					// Re-queued at the tail with the same callback and force flag, so other files
					// are tried before the retry.
					this.m_downloadQueue.Add(new QueuedDownloadInfo(fileNameWithExt, callback, forceRedownload));

					// Callback with the file path as a failure, so whatever invoked this can fallback to default server URL
					if (callback != null)
					{
						// The callback gets false together with the local path, which may not
						// exist, so the caller can fall back.
						callback(false, this.m_fileInfoDictionary[fileNameWithExt].LocalPath);
					}
				}

				if (wwwRef != null)
				{
					wwwRef.Dispose();
				}
			}
			else
			{
				// Nothing needed downloading, so the existing copy is marked Ready and reported as
				// a success.
				this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].SetState(FileStateEnum.Ready);

				if (callback != null)
				{
					callback(true, this.m_fileInfoDictionary[fileNameWithExt].LocalPath);
				}
			}

			
			// Waiting one frame before clearing the flag means the next item always starts at
			// least one frame later.
			yield return new WaitForEndOfFrame();

			this.IsDownloading = false;
			ProcessDownloadQueue();
		}



		/// <summary>
		/// Also called for manifest names that were already seeded; in that case it does nothing.
		/// </summary>
		private void CreateFileInfo(string fileNameWithExt)
		{
			if (!this.HasFileInfo(fileNameWithExt))
			{
				FileInfo newFileInfoToCreate = new FileInfo(fileNameWithExt, FileStateEnum.NotQueued);
				this.m_fileInfoDictionary.Add(fileNameWithExt, newFileInfoToCreate);

				// Passing true marks a file that is already on disk as UnverifiedLocal when its
				// entry is first created.
				GetLocalFileInfo(fileNameWithExt, true);

			}
		}

		private void GetLocalFileInfo(string fileNameWithExt, bool isCreate = false)
		{
			string localPath = GetLocalStoragePath() + fileNameWithExt;
			this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].SetLocalPath(localPath);

			// Check if the file exists already
			if (File.Exists(localPath))
			{
				System.IO.FileInfo localFileInfo = new System.IO.FileInfo(localPath);

				// The size read here is the on-disk length, which DoDownload uses to treat empty
				// files as missing.
				this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].ChangeClientFileSize(localFileInfo.Length);
				if (this.FileTimestamps.HasTimestamp(fileNameWithExt))
				{
					this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].SetClientModified(this.FileTimestamps.GetTimestamp(fileNameWithExt));
				}
				else
				{
					// A local file with no stored timestamp keeps the client time it had before,
					// so the staleness check in DoDownload decides whether it is fetched again.
					LogIt.Error(this, "How do we have a downloaded file from the server, but no associated server timestamp? (Ignore if you just cleared PlayerPrefs!)");
				}

				// Unverified means we don't have a known download date for it yet.
				if (isCreate)
				{
					// Calls from DoDownload leave isCreate false, so the Processing state set
					// there is not overwritten.
					this.m_fileInfoDictionary[fileNameWithExt] = this.m_fileInfoDictionary[fileNameWithExt].SetState(FileStateEnum.UnverifiedLocal);
				}
			}
		}

	}
}
