namespace Newtonsoft.Json.Converters
{
	// Token: 0x020005A4 RID: 1444
	internal interface IXmlDeclaration : IXmlNode
	{
		// Token: 0x17000506 RID: 1286
		// (get) Token: 0x06001BDA RID: 7130
		string Version { get; }

		// Token: 0x17000507 RID: 1287
		// (get) Token: 0x06001BDB RID: 7131
		// (set) Token: 0x06001BDC RID: 7132
		string Encoding { get; set; }

		// Token: 0x17000508 RID: 1288
		// (get) Token: 0x06001BDD RID: 7133
		// (set) Token: 0x06001BDE RID: 7134
		string Standalone { get; set; }
	}
}
