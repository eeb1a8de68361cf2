namespace InApps
{
	public interface IStoreBuyableActivity
	{
		void OnBuyStoreProductSuccess(string productSku);

		void OnBuyStoreProductFail(string productSku);
	}
}
