namespace Newtonsoft.Json.ObservableSupport
{
	// Token: 0x0200065B RID: 1627
	// (Invoke) Token: 0x06002132 RID: 8498
	public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
