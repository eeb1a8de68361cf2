/*
 * Greys out UI hierarchies. SetEnabled can toggle Button interactability and can set the material
 * of every Image and Text under a GameObject, inactive ones included. Disabling uses a greyscale
 * shader material, and enabling resets the material to null. The four greyscale materials are
 * built lazily on first use and then shared by every caller for the rest of the run. Each step
 * catches and logs its own exceptions and returns a bool, and SetEnabled combines these with AND.
 */
using UnityEngine;
using UnityEngine.UI;

public static class DisableUI
{
  static Material disabledImage = null;
  private static Material disabledText;
  private static Material disabledImageLighten;
  private static Material disabledTextLighten;

  /// <summary>
  /// Built on the first read and reused afterwards, so all disabled images share one Material
  /// instance; the three properties below follow the same pattern.
  /// </summary>
  private static Material DisabledImage
  {
    get
    {
      if (disabledImage == null)
      {
        disabledImage = new Material(Shader.Find("Custom/greyScaleSprite"));
      }
      return disabledImage;
    }
  }

  private static Material DisabledText
  {
    get
    {
      if (disabledText == null)
      {
        disabledText = new Material(Shader.Find("Custom/greyScaleFont"));
      }
      return disabledText;
    }
  }

  private static Material DisabledLightenImage
  {
    get
    {
      if (disabledImageLighten == null)
      {
        disabledImageLighten = new Material(Shader.Find("Custom/grayScaleLightenSprite"));
      }
      return disabledImageLighten;
    }
  }

  private static Material DisabledLightenText
  {
    get
    {
      if (disabledTextLighten == null)
      {
        disabledTextLighten = new Material(Shader.Find("Custom/grayScaleLightenFont"));
      }
      return disabledTextLighten;
    }
  }

  /// <summary>
  /// Returns false for a null object or when any step that ran failed. With onlyMaterial true and
  /// disableMaterial false, nothing runs and true is returned.
  /// </summary>
  public static bool SetEnabled(GameObject gameObject, bool enabled, bool useLightenMode = false, bool applyForGroup = false, bool onlyMaterial = false, bool disableMaterial = true)
  {
    // Starts true so each &= can only lower it; a skipped step leaves it unchanged.
    bool result = true;
    if (gameObject == null)
    {
      result = false;
    }
    else
    {
      if (!onlyMaterial)
      {
        result &= DisableButtons(gameObject, enabled, applyForGroup);
      }
      if (disableMaterial)
      {
        result &= DisableMaterials(gameObject, enabled, useLightenMode);
      }
    }
    return result;
  }

  private static bool DisableButtons(GameObject gameObject, bool enabled, bool applyForGroup)
  {
    try
    {
      if (gameObject == null)
      {
        return false;
      }
      // With applyForGroup, each Button that GetComponentsInChildren finds is switched: the object
      // itself and its active descendants. Otherwise only a Button on the object itself is
      // switched.
      if (applyForGroup)
      {
        var buttons = gameObject.GetComponentsInChildren<UnityEngine.UI.Button>();
        foreach (var button in buttons)
        {
          if (button != null)
          {
            button.interactable = enabled;
          }
        }
      }
      else
      {
        var button = gameObject.GetComponent<UnityEngine.UI.Button>();
        if (button != null)
        {
          button.interactable = enabled;
        }
      }
      return true;
    }
    catch (System.Exception ex)
    {
      Debug.LogWarning(ex.ToString());
      return false;
    }
  }

  private static bool DisableMaterials(GameObject gameObject, bool enabled, bool useLightenMode)
  {
    try
    {
      if (gameObject == null)
      {
        return false;
      }
      // Passing true includes inactive descendants, so hidden elements are already greyed when
      // they are shown later.
      var images = gameObject.GetComponentsInChildren<Image>(true);
      foreach (var image in images)
      {
        if (image != null)
        {
          // Enabling clears the material to null so the Image uses its default again; disabling
          // picks the lighten or plain greyscale material from useLightenMode.
          image.material = enabled ? null : (useLightenMode ? DisabledLightenImage : DisabledImage);
        }
      }
      var texts = gameObject.GetComponentsInChildren<Text>(true);
      foreach (var text in texts)
      {
        if (text != null)
        {
          text.material = enabled ? null : (useLightenMode ? DisabledLightenText : DisabledText);
        }
      }
      return true;
    }
    catch (System.Exception ex)
    {
      Debug.LogWarning(ex.ToString());
      return false;
    }
  }
}
