using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameEvent
{
    /// <summary>
    /// Notification image displayer 
    /// </summary>
    public class NotificationImageView : MonoBehaviour
    {
        // Waiting image
        [SerializeField]
        private Image waitingImage = null;

        // Event raw image
		[SerializeField]
		private RawImage eventRawImage = null;
		private Texture2D currentTexture;
		private string currentTextureUrl;
		private bool isStarted;
		// Live views: the loaded texture of a url is given to each view showing that url.
		private static readonly List<NotificationImageView> views = new List<NotificationImageView>();

		/// <summary>
		/// Initializes a new instance of the <see cref="GameEvent.NotificationImageView"/> class.
		/// </summary>
		public NotificationImageView ()
		{
		}

		/// <summary>
		/// Requests the image by URL.
		/// </summary>
		/// <param name="url">URL.</param>
		public void RequestImageByUrl(string url)
		{
			this.currentTextureUrl = url;

			if( isStarted )
			{
				this.StartLoading();
			}
		}

		/// <summary>
		/// Replaces the waiting sprite.
		/// </summary>
		/// <param name="newTexture">New texture.</param>
		public void ReplaceWaitingSprite( Texture2D newTexture)
		{
			this.eventRawImage.texture = newTexture;
		}

		#region Monovehaviour events
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private	void Awake()
		{
			views.Add(this);

			if (EventsController.Instance != null)
			{
				EventsController.Instance.TexturesController.ImageLoaded += OnTextureLoaded;
			}

			this.ShowTexture();

			this.waitingImage.gameObject.SetActive(false);
			this.eventRawImage.gameObject.SetActive(true);
			this.eventRawImage.enabled = true;
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		private	void Start()
		{
			this.isStarted = true;

			this.StartLoading();	
		}

		/// <summary>
		/// Starts the loading.
		/// </summary>
		private void StartLoading()
		{
			if (EventsController.Instance != null)
			{
				this.StartCoroutine(EventsController.Instance.TexturesController.GetImageByUrl(this.currentTextureUrl));
			}
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy()
		{
			if (EventsController.Instance != null)
			{
				EventsController.Instance.TexturesController.ImageLoaded -= OnTextureLoaded;
			}

			views.Remove(this);
			this.DestroyCurrentTexture();
		}

		/// <summary>
		/// Destroys the current texture, unless another view still shows it.
		/// </summary>
		private void DestroyCurrentTexture()
		{
			if (this.currentTexture != null)
			{
				if (!views.Exists(view => view != this && view.currentTexture == this.currentTexture))
				{
					Destroy(this.currentTexture);
				}
				this.currentTexture = null;
			}
		}

		/// <summary>
		/// Shows the texture.
		/// </summary>
		private void ShowTexture()
		{
			if (this.currentTexture != null)
			{
				this.eventRawImage.texture = this.currentTexture;
			}
		}

		/// <summary>
		/// Raises the texture loaded event.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="texture">Texture.</param>
		private void OnTextureLoaded(string url, Texture2D texture)
		{
			if ((url != this.currentTextureUrl)
				|| (texture == null))
			{
				return;
			}

			this.DestroyCurrentTexture();

			this.currentTexture = texture;

			this.ShowTexture();
		}
		#endregion // Monobehaviour events
	}
}
