namespace Newtonsoft.Json.Serialization
{
	// Token: 0x020006BB RID: 1723
	public interface IValueProvider
	{
		// Token: 0x060023A8 RID: 9128
		void SetValue(object target, object value);

		// Token: 0x060023A9 RID: 9129
		object GetValue(object target);
	}
}
