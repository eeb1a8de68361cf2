using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

namespace GameEvent
{
    /// <summary>
    /// Notification images controller
    /// </summary>
    public class NotificationsTexturesController
    {
        // Downloadable image minimal width
        private const int DOWNLOADABLE_IMAGE_MIN_WIDTH = 8;

        // Downloadable image minimal height
        private const int DOWNLOADABLE_IMAGE_MIN_HEIGHT = 8;

        // Number of days to keep texture
        private const double DAYS_TO_KEEP_TEXTURE = 30.0;

        /// <summary>
        /// Images manifest file name
        /// </summary>
        private const string MANIFEST_FILE_NAME = "NotificationsImages.data";

		/// <summary>
		/// Images folder name
		/// </summary>
		private const string IMAGES_FOLDER_PATH = "EventsImages";

		// Cached images manifest
		private List<NotificationImageInfo> manifest = new List<NotificationImageInfo>();

        // Flag of whether controller is already inited
        private bool isInited = false;

        // File path for images manifest
        private string ManifestFilePath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, MANIFEST_FILE_NAME);
            }
        }

        // Persistent data path for Unity-standard file format URI
        private string PersistentURI
        {
            get
            {
                return "file://" + Application.persistentDataPath + "/";
            }
        }

        // Path to images folder
        private string ImagesFolder
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, IMAGES_FOLDER_PATH);
            }
        }

        // Image loaded event
        public event Action<string, Texture2D> ImageLoaded = delegate (string a, Texture2D b){ };

        // Gets file pass for image
        private string GetImageFilePath(string imageFileName)
        {
			return Path.Combine(this.ImagesFolder, imageFileName);
        }

		// Gets local notification image URI
		private string GetImageURI(string imageFileName)
		{			
			return Path.Combine(Path.Combine(this.PersistentURI, IMAGES_FOLDER_PATH), imageFileName);
		}

        // Gets a file name from remote image url
        public string GetFileNameFromUrl(string url)
        {
			return SHA.SHA1HexString(Encoding.UTF8.GetBytes(url));
        }

        // Initialization
        private void Initialize()
        {
            // Returns if already initialized
            if (this.isInited)
            {
                return;
            }

            // Load images manifest from disk
            LoadManifest();

            // Removes old images if any
            CheckAndRemoveOldImages();

            // Save images manifest on disk
            SaveManifest();

            // Initialization is done
            this.isInited = true;
        }

        /// <summary>
        /// This function checks which images are already stored form the last session
        /// and removes them if they are older than DAYS_TO_KEEP_TEXTURE days
        /// </summary>
        private void CheckAndRemoveOldImages()
        {
            // Get now time
            var now = System.DateTime.UtcNow;

            // Removal list
            var toRemove = new List<NotificationImageInfo>();

            // For each image info
            foreach (var imageInfo in this.manifest)
            {
                // Get file path
                var imageFile = this.GetImageFilePath(imageInfo.FileName);

                if (System.IO.File.Exists(imageFile))
                {
                    // Get timestamp on disk
                    var writeTimestamp = System.IO.File.GetCreationTimeUtc(imageFile);
                    
                    if ((now - writeTimestamp).TotalDays.CompareTo(DAYS_TO_KEEP_TEXTURE) <= 0)
                    {
                        // image is ok
                        continue;
                    }
                }

                // remove info from manifest
                toRemove.Add(imageInfo);
                try
                {
                    // Remove from disk
                    if (System.IO.File.Exists(imageFile))
                    {
                        System.IO.File.Delete(imageFile);
                    }
                }
                catch (IOException exc)
                {
                    Debug.LogError(string.Format("[NotificationsTexturesController](RemoveOldImages): IO exception: {0}", exc.Message));
                }
            }

            // Remove all wrong images from manifest
            this.manifest.RemoveAll(m => toRemove.Contains(m));
        }

        /// <summary>
        /// Function to get remote texture
        /// </summary>
        /// <param name="imageUrl">remote file address</param>
        public IEnumerator GetImageByUrl(string imageUrl)
        {
            // Is it needed to initialize controller
            if (isInited == false)
            {
                Initialize();
            }

            // Search for image with the same remote url in manifest
			var imageInfo = manifest.FirstOrDefault( a => a.Url == imageUrl );

			string uri = (imageInfo != null) ? GetImageURI( imageInfo.FileName ) : imageUrl;

            // Load a texture
			using (WWW www = new WWW(uri))
            {
				// Wait for www to finish
                while (www.isDone == false)
                {
                    yield return www;
                }

				if (www.error != null)
				{					
					Debug.LogWarning( string.Format("[NotificationsTexturesController](GetImageByUrl): WWW downloading is finished with errors: {0}", www.error) );
				}
                else
				{
                    // Take loaded image as texture
                    var receivedTexture = www.textureNonReadable;
					if(receivedTexture == null || isTexCorrupted(receivedTexture))
					{
						UnityEngine.Object.Destroy(receivedTexture);
						if (imageInfo != null)
						{
							// drop broken local image info so it is downloaded again
							manifest.Remove(imageInfo);
							SaveManifest();
						}
						Debug.LogWarning( string.Format("[NotificationsTexturesController](GetImageByUrl): Downloaded texture is corrupted!") );
					}
					else
					{
						// image is not found locally
						if (imageInfo == null)
						{
							// create new image info
							imageInfo = new NotificationImageInfo(GetFileNameFromUrl(imageUrl), imageUrl);

							// store image locally
							SaveImageOnDisk(imageInfo.FileName, www.bytes);

							// add local image info into manifest
							manifest.Add(imageInfo);

							// save manifest
							SaveManifest();
						}

						// Finish loading
						if ((this.ImageLoaded != null) && (this.ImageLoaded.GetInvocationList().Length > 0))
						{
							this.ImageLoaded(imageUrl, receivedTexture);
						}
					}
                }
            }
        }
		private bool isTexCorrupted(Texture2D texture) {return texture.width > DOWNLOADABLE_IMAGE_MIN_WIDTH && texture.height > DOWNLOADABLE_IMAGE_MIN_HEIGHT ? false : true;}
        /// <summary>
        /// This function restores cached images manifest from disk
        /// </summary>
        private void LoadManifest()
        {
			string fileContent = null;
			using (FileStream readStream = new FileStream(this.ManifestFilePath, FileMode.OpenOrCreate, FileAccess.Read))
            {
				using (var sr = new StreamReader(readStream))
				{
					fileContent = sr.ReadToEnd();
				}
            }

            var storage = Local.Manager.Deserialize(fileContent, typeof(ImagesStorage), null) as ImagesStorage;
            if (storage != null && storage.ImagesToStore != null)
            {
                this.manifest = storage.ImagesToStore.ToList();
            }
            else
            {
                this.manifest = new List<NotificationImageInfo>();
            }
        }

        /// <summary>
        /// This function saves cached images manifest on disk
        /// </summary>
        private void SaveManifest()
        {
            try
            {
                var toSave = new ImagesStorage(this.manifest.ToArray());
                var json = Local.Manager.Serialize(toSave);
                using (FileStream writeStream = new FileStream((this.ManifestFilePath), FileMode.Create, FileAccess.Write))
                {
                    using (var sw = new StreamWriter(writeStream))
                    {
                        sw.Write(json);
                    }
                }
            }
            catch (IOException exc)
            {
                Debug.LogError(string.Format("[NotificationsTexturesController](SaveManifest): IO exception: {0}", exc.Message));
            }
        }

        /// <summary>
        /// This function saves image data on disk
        /// </summary>
        /// <returns><c>true</c>, if image store was done, <c>false</c> otherwise.</returns>
        /// <param name="fileName">File name.</param>
        /// <param name="texBytes">Texture bytes.</param>
        private bool SaveImageOnDisk(string fileName, byte[] texBytes)
        {
            bool result = true;
            try
            {
				Directory.CreateDirectory(Path.GetDirectoryName(this.GetImageFilePath(fileName)));
                using (FileStream writeStream = new FileStream(this.GetImageFilePath(fileName), FileMode.Create, FileAccess.Write))
                {
                    using (BinaryWriter br = new BinaryWriter(writeStream))
                    {
						br.Write( texBytes );
                    }
                }
            }
            catch (IOException exc)
            {
			    Debug.LogError( string.Format("[NotificationsTexturesController](SaveImageOnDisk): IO exception: {0}", exc.Message) );
                result = false;
            }

            return result;
        }

        // real container for serialization
        private class ImagesStorage
        {
            // Images array to store
            private NotificationImageInfo[] imagesToStore;

            /// <summary>
            /// Initializes a new instance of the <see cref="GameEvent.NotificationsTexturesController+ImagesStorage"/> class. 
            /// </summary>
            public ImagesStorage()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="GameEvent.NotificationsTexturesController+ImagesStorage"/> class. 
            /// </summary>
            /// <param name="newImagesToStore">New images to store.</param>
            public ImagesStorage(NotificationImageInfo[] newImagesToStore)
            {
                this.imagesToStore = newImagesToStore;
            }

            /// <summary>
            /// Gets images to store.
            /// </summary>
            /// <value>Images to store.</value>
            public NotificationImageInfo[] ImagesToStore
            {
                get
                {
                    return this.imagesToStore;
                }
            }
        }
    }
}
