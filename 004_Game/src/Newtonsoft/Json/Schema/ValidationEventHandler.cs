namespace Newtonsoft.Json.Schema
{
	// Token: 0x0200069E RID: 1694
	// (Invoke) Token: 0x06002297 RID: 8855
	public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
