namespace Newtonsoft.Json.ObservableSupport
{
	// Token: 0x0200065F RID: 1631
	// (Invoke) Token: 0x06002138 RID: 8504
	public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
