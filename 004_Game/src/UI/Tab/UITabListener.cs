namespace UI.Tab
{
	public interface UITabListener
	{
		void OnEnableTab(bool value);

		void OnResfreshTab();

		void OnActivateTab(UITabButton tab, bool value);
	}
}
