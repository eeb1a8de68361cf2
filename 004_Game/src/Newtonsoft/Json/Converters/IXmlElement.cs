namespace Newtonsoft.Json.Converters
{
	// Token: 0x020005A5 RID: 1445
	internal interface IXmlElement : IXmlNode
	{
		// Token: 0x06001BE2 RID: 7138
		void SetAttributeNode(IXmlNode attribute);

		// Token: 0x06001BE3 RID: 7139
		string GetPrefixOfNamespace(string namespaceURI);
	}
}
