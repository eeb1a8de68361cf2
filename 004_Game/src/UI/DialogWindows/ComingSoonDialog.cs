/*
 * Shows fixed title and description keys for three hero-related notices, each through
 * TextDialog.LocalizeAndShow with a null third argument.
 */
namespace UI.DialogWindows
{
  public class ComingSoonDialog : TextDialog
  {
    public void ShowComingSoonHeroInfo()
    {
      this.LocalizeAndShow("hero nope head", "hero nope descr", null);
    }

    public void ShowUnqiueHeroInfo()
    {
      this.LocalizeAndShow("hero unique cannot buy head", "hero unique cannot buy descr", null);
    }

    public void ShowUnqiueHeroEndedInfo()
    {
      this.LocalizeAndShow("hero_unique_end_title", "hero_unique_end_desc", null);
    }
  }
}
