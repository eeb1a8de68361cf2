namespace Newtonsoft.Json.Utilities
{
	// Token: 0x02000724 RID: 1828
	// (Invoke) Token: 0x060026A7 RID: 9895
	internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);
}
