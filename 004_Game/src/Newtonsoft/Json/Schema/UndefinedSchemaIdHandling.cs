namespace Newtonsoft.Json.Schema
{
	// Token: 0x0200069D RID: 1693
	public enum UndefinedSchemaIdHandling
	{
		// Token: 0x040031EF RID: 12783
		None,
		// Token: 0x040031F0 RID: 12784
		UseTypeName,
		// Token: 0x040031F1 RID: 12785
		UseAssemblyQualifiedName
	}
}
