/*
 * Replaces a Text label's contents with their localized form, using the current text as the lookup
 * key. Awake caches the Text and Start localizes it once. DoLocalize can be called again with
 * format arguments.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    /// <summary>
    /// Attach this script to the Text you wish to be localized.
    /// It will try to localize the label's text as the key.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public sealed class Localize : MonoBehaviour
    {
        private Text label;

        [UsedImplicitly]
        private void Awake()
        {
            label = gameObject.GetComponent<Text>();
        }

        [UsedImplicitly]
        private void Start()
        {
            DoLocalize();
        }

        /// <summary>
        /// Each call uses the label's current text as the key, so after a successful run the key is
        /// the already-localized text.
        /// </summary>
        public void DoLocalize(params object[] args)
        {
            // Inactive objects are skipped and keep their key text.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            try
            {
                string localizeString;
                Localizer.Instance.LocalizeAndFormat(label.text, out localizeString, args);
                label.text = localizeString;
            }
            catch
            {
                Debug.LogError("Localization failed for " + gameObject.name);
            }
        }
    }
}
