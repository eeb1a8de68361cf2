namespace Newtonsoft.Json.ObservableSupport
{
	// Token: 0x02000657 RID: 1623
	public interface INotifyPropertyChanging
	{
		// Token: 0x14000045 RID: 69
		// (add) Token: 0x0600212F RID: 8495
		// (remove) Token: 0x06002130 RID: 8496
		event PropertyChangingEventHandler PropertyChanging;
	}
}
