namespace UI.Tab
{
	// Token: 0x02000E6D RID: 3693
	public interface UITabListener
	{
		// Token: 0x06006BBB RID: 27579
		void OnEnableTab(bool value);

		// Token: 0x06006BBC RID: 27580
		void OnResfreshTab();

		// Token: 0x06006BBD RID: 27581
		void OnActivateTab(UITabButton tab, bool value);
	}
}
