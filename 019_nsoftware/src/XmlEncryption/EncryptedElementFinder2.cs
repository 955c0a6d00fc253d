/*
 * Collects the full markup of each EncryptedData and EncryptedKey element in the input by
 * appending the text of every parser event that falls inside one. FindEncryptedElements clears the
 * state, runs the parse, and copies the results into the caller's lists, logging each element. BE
 * builds currentData and currentKey as events arrive and moves each into its list at that
 * element's end tag. An EncryptedKey nested in an EncryptedData ends up in both, while the
 * EncryptedData copy leaves out its own CipherValue text.
 */
namespace XmlEncryption
{
	using System;

#pragma warning disable 1591

    sealed class EncryptedElementFinder2 : XmlProcessor
    {
	    private bool insideEncryptedData;
	    private bool insideEncryptedKey;
	    private StringList encryptedDataElements = new StringList();
	    private StringList encryptedKeyElements = new StringList();
	    private global::ByteBuffer currentData = new global::ByteBuffer();
	    private global::ByteBuffer currentKey = new global::ByteBuffer();

        public EncryptedElementFinder2():base(null, new object())
        {
        }

        /// <summary>
	    /// Returns all found EncryptedData and EncryptedKey elements in the input document.
	    /// </summary>
	    public void FindEncryptedElements(StringList dataElements, StringList keyElements)
	    {
            U("Finding all <EncryptedData> and <EncryptedKey> elements.");

            currentData.G();
            currentKey.G();
		    encryptedDataElements.m();
		    this.encryptedKeyElements.m();
		    insideEncryptedData = false;
		    this.insideEncryptedKey = false;
		    dataElements.m();
		    keyElements.m();

            cm(0, 0);
            ((IFileSettings)this).GetFrameCount();
            cm(100, 0);

		    U(co("Found {0} <EncryptedData> elements.",encryptedDataElements.k()));
		    for (int i = 0; i < encryptedDataElements.k(); i++){
			    dataElements.U(encryptedDataElements.k(i));
			    U(co("Encrypted Data {0}:",i));
			    U(encryptedDataElements.k(i));
		    }

		    U(co("Found {0} <EncryptedKey> elements.",encryptedKeyElements.k()));
		    for (int i = 0; i < encryptedKeyElements.k(); i++){
			    keyElements.U(encryptedKeyElements.k(i));
			    U(co("Encrypted Key {0}:",i));
			    U(encryptedKeyElements.k(i));
		    }

		    U("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
	    }
	
	    /// <summary>
	    /// Handles document events raised by the parser.
	    /// </summary>
	    protected internal override void BE(int ruleResult, String intData, String data, String currentElementPath, String currentAttr)
	    {
            ci(ByteArrayHelper.nw(intData).Length, 0);

            // End tags return early so that the generic append below does not add the tag a second
            // time.
            if (ruleResult == 2){ // on element end
                if (MatchesNodeSet(currentElementPath, "EncryptedData","http://www.w3.org/2001/04/xmlenc#")){
                    this.insideEncryptedData = false;
                    currentData.S(intData);
                    encryptedDataElements.U(currentData.c());
                    currentData.G();
                    return;
                }

                if (MatchesNodeSet(currentElementPath, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")){
			        this.insideEncryptedKey = false;
                    currentKey.S(intData);
				    encryptedKeyElements.U(currentKey.c());
				    currentKey.G();

                    // A nested key's end tag is also added to the enclosing data element, so that
                    // copy keeps the key whole.
                    if (insideEncryptedData){
                        currentData.S(intData);
			        }
                    return;
                }
            }

            if (ruleResult == 1){
			    bool currentIsEncryptedData = MatchesNodeSet(currentElementPath, "EncryptedData","http://www.w3.org/2001/04/xmlenc#");
			    bool currentIsEncryptedKey = MatchesNodeSet(currentElementPath, "EncryptedKey","http://www.w3.org/2001/04/xmlenc#");
                if (currentIsEncryptedData){
                    this.insideEncryptedData = true;
                    currentData.S(intData);   
                }

                if (currentIsEncryptedKey){
                    this.insideEncryptedKey = true;
                    currentKey.S(intData);
                    if(this.insideEncryptedData){
                        currentData.S(intData);
                    }
                }
                
                // Start tags of both kinds have already been appended above, so they return before
                // the generic append.
                if (currentIsEncryptedData || currentIsEncryptedKey){
                    return;
                }
            }

            NamespaceMapping parent = this.GetCurrentFrame();
            String parentPath = parent == null ? "" : parent.GetName();        
	        // Text directly under the data element's own CipherValue, not a nested key's, is left
	        // out of currentData. EncryptedDataDecryptor2 reads that text from the parse events
	        // instead.
	        bool hackingCipherData = insideEncryptedData && !this.insideEncryptedKey && ruleResult == 0 && MatchesNodeSet(parentPath, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
            if (insideEncryptedData && !hackingCipherData){
                currentData.S(intData);
            }

            if (this.insideEncryptedKey){
                currentKey.S(intData);
            }
	    }

    }

#pragma warning restore 1591
}
