namespace Records {

// Written from its callers (absent from the repo): what the MIB parser reports to its owner.
internal interface MibListener {
	void FireError(int errorCode, string description);
	void FireImportSymbols(string symbols, string moduleName);
	void FireMibNode(string nodeLabel, string nodeOid, int nodeType, string nodeTypeString, int nodeSyntax, string nodeSyntaxString, int nodeAccess, string nodeIndex, string nodeParentName, string nodeDescription, string nodeModuleName, string nodeFileName);
	void FireTrapNode(string trapName, int specificTrap, string trapEnterprise, string trapVariables, string trapDescription, string trapReferences, string trapModuleName, string trapFileName);
}
}
