namespace InApps
{
	// Token: 0x02000124 RID: 292
	public interface IStoreBuyableActivity
	{
		// Token: 0x06000814 RID: 2068
		void OnBuyStoreProductSuccess(string productSku);

		// Token: 0x06000815 RID: 2069
		void OnBuyStoreProductFail(string productSku);
	}
}
