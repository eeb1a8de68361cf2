namespace Newtonsoft.Json.Converters
{
	// Token: 0x020005A9 RID: 1449
	public enum JsonDateTimeSerializationMode
	{
		// Token: 0x04002C7F RID: 11391
		Local,
		// Token: 0x04002C80 RID: 11392
		Utc,
		// Token: 0x04002C81 RID: 11393
		Unspecified,
		// Token: 0x04002C82 RID: 11394
		RoundtripKind
	}
}
