namespace Newtonsoft.Json.ObservableSupport
{
	// Token: 0x02000656 RID: 1622
	public interface INotifyCollectionChanged
	{
		// Token: 0x14000044 RID: 68
		// (add) Token: 0x0600212C RID: 8492
		// (remove) Token: 0x0600212D RID: 8493
		event NotifyCollectionChangedEventHandler CollectionChanged;
	}
}
