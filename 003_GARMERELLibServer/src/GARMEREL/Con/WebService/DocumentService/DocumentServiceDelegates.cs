namespace GARMEREL.Con.WebService.DocumentService
{
	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void copyDocumentToUploadAreaCompletedEventHandler(object sender, copyDocumentToUploadAreaCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void createDocumentCompletedEventHandler(object sender, createDocumentCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void createDocumentWithApprovementLevelsCompletedEventHandler(object sender, createDocumentWithApprovementLevelsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void createSimpleDocumentCompletedEventHandler(object sender, createSimpleDocumentCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void createSimpleDocumentPrivateCompletedEventHandler(object sender, createSimpleDocumentPrivateCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void deleteDocumentCompletedEventHandler(object sender, deleteDocumentCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void destroyDocumentCompletedEventHandler(object sender, destroyDocumentCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void findMostPopularDocumentsCompletedEventHandler(object sender, findMostPopularDocumentsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void findRecycledDocumentsCompletedEventHandler(object sender, findRecycledDocumentsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void getActiveDocumentCompletedEventHandler(object sender, getActiveDocumentCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void getApproversCompletedEventHandler(object sender, getApproversCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void getDocumentByExternalIdCompletedEventHandler(object sender, getDocumentByExternalIdCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void getDocumentContentCompletedEventHandler(object sender, getDocumentContentCompletedEventArgs e);
}
