namespace Newtonsoft.Json.ObservableSupport
{
	// Token: 0x02000655 RID: 1621
	// (Invoke) Token: 0x0600212A RID: 8490
	public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
}
