/*
 * Keeps loaded schemas in three lists that share an index: schemas, their lookup keys, and the
 * uppercased file names they came from. U loads from a path and picks the loader by format code
 * or, for format 0, by file contents and extension. q loads from a stream, for formats 1 to 3
 * only. K builds a key from a document's version and a message type and returns the first matching
 * schema, with fallbacks for CONTRL and for file-name matching. The setters change options that
 * later loads and key building read, so they take effect only for schemas loaded after them.
 */
using System;

namespace ibe160C {

/// <summary>
/// Holds the schemas that make up the standards library
/// </summary>
internal sealed class IJg : uK
{
    EngineArrayList keys = new EngineArrayList();
    EngineArrayList fileNames = new EngineArrayList();
    EngineArrayList schemas = new EngineArrayList();

    String loopPrefix = "";
    String xsdOption = "";
    String defaultVersion = "";
    String defaultType = "";
    String jsonOption = "";

    // Default Values.
    public IJg() {
        // The loop prefix starts as "Loop" and is handed to every IfC loader.
        loopPrefix = "Loop";
    }

    public void w(String value) {loopPrefix = value;}
    public void m(String value) {xsdOption = value;}
    public void o(String value) {defaultVersion = value;}
    public void F(String value) {defaultType = value;}
    public void n(String value) {jsonOption = value;}

    public EngineArrayList T() {
        return schemas;
    }

    // Public Methods
    public void U(String path, int format) {
        try {
            // Schemas present before this load are counted so that only the new ones get this file
            // name; with 2 schemas before and e loading 3, three copies of the name are added at
            // indexes 2 to 4.
            int loadedBefore = schemas.j();
            // Automatic detection first opens the file for the binary header check, then tests
            // Iul.j(path) for the .xsd, .py, .config and .json endings, and sends anything else to
            // the ICu loader.
            if (format == 0) {
                if (this.IsBinary(path)) {
                    this.v(path);
                }
                else if (this.IsXsd(path)) {
                    A(path);
                }
                else if (IsPython(path)) {
                    x(path);
                }
                else if (this.IsConfig(path)) {
                    d(path);
                }
                else if (IsJson(path)) {
                    H(path, jsonOption);
                }
                else {
                    e(path);
                }
            }
            else if (format == 1) {
                this.v(path);
            }
            else if (format == 2) {
                A(path);
            }
            else if (format == 3) {
                e(path);
            }
            else if (format == 4) {
                x(path);
            }
            else if (format == 5) {
                d(path);
            }
            else if (format == 6) {
                H(path, jsonOption);
            }
            else {
                throw new EdiEngineException((int) 1044, "Invalid schema format.");
            }
            String fileName = path.Replace("\\", "/");
            // Backslashes become '/', the value is passed to Pb.fE with the index just after the
            // last '/', then underscores become hyphens and the result is uppercased.
            fileName = Pb.fE(fileName, fileName.LastIndexOf('/') + 1).Replace("_", "-").ToUpper();
            // The file name is added only after a successful load, once for each schema loaded,
            // so the index pairing holds.
            while (fileNames.j() < loadedBefore) fileNames.Add((Object) "");
            while (fileNames.j() < schemas.j()) fileNames.Add((Object) fileName);
        }
        catch (System.IO.IOException ex) {
            // An IOException from any loader is rethrown wrapped in EdiEngineException.
            throw new EdiEngineException((System.Exception) ex);
        }
    }

    public EdifactMessageDescriptor K(EdiStandardHandler document, String type) {
        String key = document.pO();
        // A version longer than five characters goes through Pb.W(key, 0, 5) before the type is
        // appended; a short version "V1" with type "orders" gives "V1-ORDERS".
        if (key.Length > 5) key = Pb.W(key, 0, 5);
        key = key + '-' + type;
        key = key.ToUpper();
        int count;
        int index;
        count = this.keys.j();
        // An exact key match comes first, and among duplicate keys the earliest loaded schema
        // wins.
        for(index = 0; index < count; index++){
            if (key.Equals(this.keys.T(index))) {
                return (EdifactMessageDescriptor)schemas.T(index);
            }
        }
        // When a parent document exists, its standard replaces the document's own.
        int standard = document.pg();
        EdiStandardHandler parentDocument = document.pI();
        if (parentDocument != null) {
            standard = parentDocument.pg();
        }
        // For standard 1, a type that Iul.T pairs with "CONTRL" falls back to the first key ending
        // in CONTRL.
        if (standard == 1 && Iul.T(type, "CONTRL")) {
            count = this.keys.j();
            for(index = 0; index < count; index++){
                key = (String) this.keys.T(index);
                if (key.EndsWith("CONTRL")){
                    return (EdifactMessageDescriptor)schemas.T(index);
                }
            }
        }
        // For standard 4, the first file name containing the key is used. Stream-loaded schemas
        // have empty file names and never match, because the key always contains '-'.
        if (standard == 4) {
            count = fileNames.j();
            for(index = 0; index < count; index++){
                String fileName = (String) fileNames.T(index);
                if(fileName.IndexOf(key) >= 0) {
                    return (EdifactMessageDescriptor)schemas.T(index);
                }
            }
        }
        // Null means that no schema matched.
        return null;
    }

    
    public void v(String path){
        SpecificationCompiler loader = new SpecificationCompiler();
        EdifactMessageDescriptor schema = loader.b(path);
        schemas.Add((Object) schema);
        AddKey(schema);
    }

    public void A(String path){
        IfC loader = new IfC();
        loader.T(loopPrefix);
        loader.b(xsdOption);
        EdifactMessageDescriptor schema = loader.C(path);
        schemas.Add((Object) schema);
        AddKey(schema);
    }

    public void x(String path){
        Ifl loader = new Ifl();
        EdifactMessageDescriptor schema = loader.K(path);
        schemas.Add((Object) schema);
        AddKey(schema);
    }

    public void d(String path){
        SchemaCompiler loader = new SchemaCompiler();
        EdifactMessageDescriptor schema = loader.P(path);
        schemas.Add((Object) schema);
        AddKey(schema);
    }

    public void e(String path){
        ICu loader = new ICu();
        // ICu can return several schemas from one file, and each gets its own key.
        EdifactMessageDescriptor[] loaded = loader.C(path);
        for(int index = 0; index < loaded.Length; index++){
            schemas.Add((Object) loaded[index]);
            AddKey(loaded[index]);
        }
    }

    public void H(String path, String option){
        IJJ loader = new IJJ();
        EdifactMessageDescriptor schema = loader.e(path, option);
        schemas.Add((Object) schema);
        AddKey(schema);
    }

    public void q(EngineStream stream, int format) {
        // Only formats 1 to 3 can read a stream; the others, automatic detection included, are
        // rejected. After a load, fileNames is padded with empty strings to keep the index
        // pairing.
        if (format == 0) {
            throw new EdiEngineException((int) 1044, "Schema format (automatic) cannot be used with input stream.");
        }
        else if (format == 1) {
            G(stream);
        }
        else if (format == 2) {
            T(stream);
        }
        else if (format == 3) {
            Z(stream);
        }
        else if (format == 4) {
            throw new EdiEngineException((int) 1044, "Schema format (BOTS) cannot be used with input stream.");
        }
        else if (format == 6) {
            throw new EdiEngineException((int) 1044, "Schema format (JSON) cannot be used with input stream.");
        }
        else if (format == 5) {
            throw new EdiEngineException((int) 1044, "Schema format (Altova) cannot be used with input stream.");
        }
        else {
            throw new EdiEngineException((int) 1044, "Invalid schema format.");
        }
        while (fileNames.j() < schemas.j()) fileNames.Add((Object) "");
    }

    public void G(EngineStream stream){
        SpecificationCompiler loader = new SpecificationCompiler();
        EdifactMessageDescriptor schema = loader.A(stream);
        AddKey(schema);
        schemas.Add((Object) schema);
    }

    public void T(EngineStream stream){
        IfC loader = new IfC();
        loader.T(loopPrefix);
        loader.b(xsdOption);
        EdifactMessageDescriptor schema = loader.m(stream);
        AddKey(schema);
        schemas.Add((Object) schema);
    }

    public void Z(EngineStream stream){
        ICu loader = new ICu();
        EdifactMessageDescriptor[] loaded = loader.F(stream);
        for(int index = 0; index < loaded.Length; index++){
            AddKey(loaded[index]);
            schemas.Add((Object) loaded[index]);
        }
    }

    public void cc(IJg other){
        base.cc(other);
        loopPrefix = other.loopPrefix;
        xsdOption = other.xsdOption;
        defaultVersion = other.defaultVersion;
        defaultType = other.defaultType;
        jsonOption = other.jsonOption;
        // Keys, file names and schemas are replaced with shallow copies of the references.
        fileNames.Clear();
        for(int fileIndex = 0; fileIndex < other.fileNames.j(); fileIndex++){
            fileNames.Add(other.fileNames.T(fileIndex));
        }
        this.keys.Clear();
        int count = other.keys.j();
        int index = 0;
        for(index = 0; index < count; index++){
            this.keys.Add(other.keys.T(index));
        }
        schemas.Clear();
        for(index = 0; index < other.schemas.j(); index++){
            schemas.Add(other.schemas.T(index));
        }
    }

    // Private methods.
    private void AddKey(EdifactMessageDescriptor schema){
        // A schema whose own key is empty or "-" takes defaultVersion and defaultType instead, but
        // only when both are set: "V1" and "invoic" give "V1-INVOIC". Keys are uppercased either
        // way, and K uppercases its key as well.
        String key = schema.T();
        if ((key.Length <= 0 || key.Equals("-")) && defaultVersion.Length > 0 && defaultType.Length > 0) {
            key = defaultVersion;
            if (key.Length > 5) {
                key = Pb.W(key, 0, 5);
            }
            key = key + '-' + defaultType;
        }
        key = key.ToUpper();
        this.keys.Add((Object) key);
    }

    // Matches names like **.xsd
    private bool IsXsd(String path) {
        return Iul.j(path).EndsWith(".xsd");
    }

    // Matches names like **.py
    private bool IsPython(String path) {
        return Iul.j(path).EndsWith(".py");
    }

    // Matches names like **.config
    private bool IsConfig(String path) {
        return Iul.j(path).EndsWith(".config");
    }

    // Matches names like **.json
    private bool IsJson(String path) {
        return Iul.j(path).EndsWith(".json");
    }

    private bool IsBinary(String path) {
        // Opens the file at the path, reads the first two bytes
        // and determines whether they are 7 and 1 or 2.
        EngineStream stream = null;
        try {
            stream = new FileInputStream(path);
            byte[] header = new byte[2];
            // A file shorter than two bytes leaves zeros in the header, which takes the non-binary
            // branch.
            stream.k(header, 0, header.Length);
            if (header[0] == 7 && (header[1] == 2)) {

                return true;
            }
            else if (header[0] == 7 && (header[1] == 1)) {
                // This header value raises an error instead of falling through to the other
                // loaders.
                throw new EdiEngineException((int) 1044, "Invalid binary schema format. This binary schema is not compatible with this edition. Please recompile the schema.");
            }
            else {
                return false;
            }
        }
        finally {
            if (stream != null) {
                // The file is released even when the header check throws.
                stream.EV();
            }
        }
    }
}
}
