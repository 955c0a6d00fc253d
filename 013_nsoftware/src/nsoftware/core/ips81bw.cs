/*
 * Builds and sends WebDAV requests (LOCK, UNLOCK, MKCOL, DELETE, COPY, MOVE, PROPFIND and
 * PROPPATCH) on top of the inherited ips81d request machinery, and tracks the properties and
 * resources that come back. Each request method assembles extra header text from otherHeaders plus
 * method-specific lines, calls bc() before handing headers to base.l, and restores the per-request
 * state in a finally block. XML bodies are built from the namespace list ac and the property list
 * properties. For PROPFIND and PROPPATCH, b() clears those lists first so that response data fed
 * through d4 into responseParser can refill them. Callback overrides forward to eventSink only
 * when one was supplied.
 */
using System;
using System.Threading;
using nsoftware.core.j2cs;
namespace nsoftware.core {
internal class ips81bw:ips81d {

    //Class constructor
    public ips81bw(object owner,object context) : base(owner,context) {
        // eventSink is set only when the owner is an ips81gf; otherwise it stays null, every
        // forwarding override does nothing, and d4 never feeds the response parser.
        if(owner is ips81gf){
            this.eventSink=((ips81gf)owner);
        }
        // The initial reset through d() may throw ips81de, which is swallowed so construction
        // still succeeds. responseParser is created after the reset because bb() never touches it.
        try {
            d();
        }catch(ips81de){
        }
        ((ips81d)this).a((long)0);
        this.responseParser=new ips81cs(this,context);
    }

    //Properties

    public void l(string value) {
        // Header text is stored only after passing through ips81la.h. bi() later copies it as the
        // start of every request's header block.
        otherHeaders=ips81la.h(value);
    }

    protected internal void at(string value) {
        // Unlike l, this passes the value straight to the base class and leaves otherHeaders
        // unchanged.
        base.l(value);
    }

    public string r(){
        return otherHeaders;
    }

    public void i(int value) {
        depth=value;
    }

    public int bg(){
        return depth;
    }

    //Methods

    private void AppendDepth(nsoftware.core.j2cs.ips81d headers) {
        // depth is encoded as 0 for no header, 1 for "Depth: 0", 2 for "Depth: 1" and 3 for
        // "Depth: infinity". Any other value, such as 4, also adds nothing.
        switch (depth){
            case 1:
                headers.a("Depth: 0\r\n");
                break;
            case 2:
                headers.a("Depth: 1\r\n");
                break;
            case 3:
                headers.a("Depth: infinity\r\n");
                break;
        }
    }

    public string ao(){
        return user;
    }

    public void r(string value) {
        // The credential is only stored here; bc() pushes it to the base class at the start of
        // each request.
        user=ips81la.j(value);
    }

    public string an(){
        return password;
    }

    public void p(string value) {
        password=ips81la.j(value);
    }

    public string b3(){
        return ah;
    }

    public void al(string value) {
        // This write is taken under the base object's w lock, while the other ah writes in this
        // class are not.
        lock (((ips81ds)this).w) {
            ah=ips81la.j(value);
        }
    }

    public void a(nsoftware.core.j2cs.ips81c value) {
        base.a(value);
        // Assigning a non-null value through this overload clears ah.
        if(value!=null){
            ah="";
        }
    }

    public void b(nsoftware.core.j2cs.ips81c value) {
        base.b(value);
        // ah is cleared only if the base field i is non-null after base.b runs.
        if(((ips81c2)this).i!=null){
            ah="";
        }
    }

    public void au(string value) {
        // This and the other lock setters below turn null into ips81ds.d, so the getters and the
        // Length checks in ao, a2 and SendCopyOrMove never see null.
        this.lockToken=(value!=null)?value:ips81ds.d;
    }

    public string bk(){
        return this.lockToken;
    }

    public void a5(string value) {
        this.lockScope=(value!=null)?value:ips81ds.d;
    }

    public string bd(){
        return this.lockScope;
    }

    public void ap(string value) {
        this.lockType=(value!=null)?value:ips81ds.d;
    }

    public string bh(){
        return this.lockType;
    }

    public void a4(string value) {
        this.lockOwner=(value!=null)?value:ips81ds.d;
    }

    public string bn(){
        return this.lockOwner;
    }

    public void g(int value) {
        // The timeout is kept in header form: 0 becomes "", -1 becomes "Infinite", and 300 becomes
        // "Second-300".
        this.lockTimeout=(value==0)?"":((value==-1)?"Infinite":"Second-"+value);
    }

    public int bm(){
        // This reverses g(int). The prefix and "infinite" are matched case-insensitively, and for
        // "Second-300" the text from the position after the first '-' is parsed, giving 300. Any
        // other text gives 0, and non-numeric digits after "second-" throw from long.Parse.
        if(this.lockTimeout.ToLower().StartsWith("second-")){
            return (int)long.Parse(ips81la.a(this.lockTimeout,this.lockTimeout.IndexOf('-')+1));
        } else if(this.lockTimeout.ToLower().Equals("infinite")){
            return -1;
        } else {
            return 0;
        }
    }

    public nsoftware.core.j2cs.ips81b be() {
        return this.ac;
    }

    protected internal virtual void d6() {
        // This adds the DAV: namespace under the xmlns prefix only when no entry in ac already has
        // qt as its b(), so repeated calls never duplicate it.
        for(int i=0;i<this.ac.ad();i++){
            ips81ej ns=(ips81ej)this.ac.e(i);
            if(qt.Equals(ns.b())){
                return;
            }
        }
        this.ac.Add(new ips81ej(qt,XmlnsPrefix));
    }

    protected internal string bl(){
        nsoftware.core.j2cs.ips81d result=new nsoftware.core.j2cs.ips81d();
        // d6() runs first so the namespace attributes always include DAV:. Each entry's ToString
        // is prefixed with a space because the result goes straight after the root tag name, for
        // example "<propfind" + this.
        this.d6();
        try{
            for(int i=0;i<this.ac.ad();i++){
                ips81ej ns=(ips81ej)this.ac.d(i);
                result.a(" " + ns.ToString());
            }
        }catch(ips81de){
        }
        return result.a();
    }

    public ips81b1 d(int index) {
        // h() validates the index and fills an empty slot, so the cast never receives null.
        this.h(index);
        return (ips81b1)this.properties.d(index);
    }

    internal void h(int index) {
        // Valid indexes are 0 to count-1; anything else raises 202. A null slot in range is
        // replaced with a new ips81b1 instead of failing.
        if(index<0 || index>=this.properties.ad()){
            throw new ips81de(202,"Invalid DAVPropertyIndex.");
        }
        if(this.properties.d(index)==null){
            this.properties.a(new ips81b1(),index);
        }
    }

    internal void a8() {
        this.properties.Clear();
    }

    public nsoftware.core.j2cs.ips81b bj() {
        return this.properties;
    }

    public int ba(){
        return this.properties.ad();
    }

    internal void f(int count) {
        // The list is resized to count: it is cut down through c(count) when that is not larger,
        // and otherwise padded with fresh entries. For example, 2 entries and f(5) appends three
        // new ips81b1 objects.
        if(count<=this.properties.ad()){
            this.properties.c(count);
        } else {
            for(int i=this.properties.ad();i<count;i++){
                this.properties.b(new ips81b1());
            }
        }
    }

    public nsoftware.core.j2cs.ips81b a9() {
        return this.resources;
    }

    protected internal override string fk(ips81hc setting) {
        // Only the MaxResources setting is handled here. When setting.b() is false, setting.g() is
        // stored and ips81ds.d is returned; otherwise the current limit is returned as text. All
        // other settings go to the base.
        if(setting.a("MaxResources")){
            if(!setting.b()){
                this.maxResources=setting.g();
                return ips81ds.d;
            } else {
                return ips81ds.d + this.maxResources;
            }
        }
        return base.fk(setting);
    }

    public int ay(string name) {
        // Matching uses ips81la.c on e(), and the first match wins. Going through d(i) also fills
        // any null slots it passes; -1 means the name was not found.
        for(int i=0;i<this.properties.ad();i++){
            if(ips81la.c(name,this.d(i).e())){
                return i;
            }
        }
        return -1;
    }

    public int bf(){
        for(int i=0;i<this.properties.ad();i++){
            // This finds the first entry whose e() matches ips81ds.d, using the same comparison as
            // ay; it returns -1 when there is none.
            if(ips81la.c(ips81ds.d,this.d(i).e())){
                return i;
            }
        }
        return -1;
    }

    public void g(string name,string value) {
        // An existing entry with this name is updated in place. Failing that, a slot from bf()
        // whose c() also equals ips81ds.d is reused, and only then is a new entry appended under
        // the qt namespace.
        int index=this.ay(name);
        if(index==-1){
            int i;
            for(i=0;i<this.properties.ad();i++){
                i=this.bf();
                if(i==-1){
                    break;
                }
                if(this.d(i).c().Equals(ips81ds.d)){
                    index=i;
                    break;
                }
            }
        }
        if(index==-1){
            this.properties.b(new ips81b1(qt,name,0,"",value,""));
        } else {
            this.d(index).e(name);
            this.d(index).b(value);
        }
    }

    public void i(string prefix,string uri) {
        // The namespace is appended without a duplicate check. Note that the arguments go to
        // ips81ej in uri, prefix order, and d5 takes the last DAV: entry.
        ac.Add(new ips81ej(uri,prefix));
    }

    public string a1(string name){
        // The name is compared with case-sensitive Equals here, unlike ay. The first match's c()
        // is returned, and error 472 is raised when nothing matches.
        for(int i=0;i<this.properties.ad();i++){
            if(this.d(i).e().Equals(name)){
                return this.d(i).c();
            }
        }
        throw new ips81de(472,"No such property: " + name + ".");
    }

    //methods

    public void d() {
        this.bb();
    }

    protected internal void bb() {
        // base.cj() runs first; if it throws, none of the fields below are reset. All lock
        // strings, extra body and headers return to ips81ds.d, which also replaces lockType's
        // initial "write".
        base.cj();
        this.lockTimeout=this.lockOwner=this.lockType=this.lockScope=this.lockToken=this.extraBody=this.otherHeaders=ips81ds.d;
        this.ah=ips81ds.d;
        this.depth=0;
        this.overwrite=false;
        this.properties.Clear();
        this.ac.Clear();
    }

    public void ao(string url) {
        // Lock headers: Timeout is sent only when set, and If carries an existing lock token.
        nsoftware.core.j2cs.ips81d headers=this.bi();
        this.AppendDepth(headers);
        if(this.lockTimeout.Length>0){
            headers.a("Timeout: ").a(lockTimeout).a(ips81ds.mi);
        }
        if(this.lockToken.Length>0){
            headers.a("If: (<").a(lockToken).a(">)" + ips81ds.mi);
        }
        this.bc();
        this.bm(url);
        this.bd("LOCK");
        base.l(headers.a());
        // A lockinfo body is sent only when there is no token. With a token the request carries
        // just the If header and no XML.
        if(this.lockToken.Length==0){
            this.c(ips81la.e(this.BuildLockInfo()));
        }
        try{
            this.e(2);
        } finally {
            this.bd("");
            this.c(ips81ds.b);
        }
        // Only "200" is accepted from a9(cr()); any other result raises 9999 before the reply is
        // read.
        if(!this.a9(this.cr()).Equals("200")){
            throw new ips81de(9999,"Unknown server response: " + this.cr() + ".");
        }
        ips81er reply=new ips81er(null,((ips81ds)this).w);
        reply.a(((ips81ds)this).s.a(this.cd()),true);
        // Each reply field falls back to ips81ds.d when its path is missing, so values from the
        // request do not survive. Type and scope come from the element at the [1] step.
        if(reply.k("/prop/lockdiscovery/activelock/locktype/[1]")){
            reply.t("/prop/lockdiscovery/activelock/locktype/[1]");
            lockType=reply.r();
        } else {
            lockType=ips81ds.d;
        }
        if(reply.k("/prop/lockdiscovery/activelock/lockscope/[1]")){
            reply.t("/prop/lockdiscovery/activelock/lockscope/[1]");
            lockScope=reply.r();
        } else {
            lockScope=ips81ds.d;
        }
        if(reply.k("/prop/lockdiscovery/activelock/owner/href")){
            reply.t("/prop/lockdiscovery/activelock/owner/href");
            lockOwner=reply.m();
        } else {
            lockOwner=ips81ds.d;
        }
        if(reply.k("/prop/lockdiscovery/activelock/timeout")){
            reply.t("/prop/lockdiscovery/activelock/timeout");
            lockTimeout=reply.m();
        } else {
            lockTimeout=ips81ds.d;
        }
        // The lock token is the one required field: without it 476 is raised and lockToken keeps
        // its previous value.
        if(reply.k("/prop/lockdiscovery/activelock/locktoken/href")){
            reply.t("/prop/lockdiscovery/activelock/locktoken/href");
            lockToken=reply.m();
        } else {
            throw new ips81de(476,"Server did not return a locktokens value.");
        }
    }

    public void a2(string url) {
        nsoftware.core.j2cs.ips81d headers=this.bi();
        // With no stored token, UNLOCK goes out without a Lock-Token header.
        if(this.lockToken.Length>0){
            headers.a("Lock-Token: <").a(lockToken).a(">" + ips81ds.mi);
        }
        this.bc();
        base.l(headers.a());
        this.bm(url);
        this.bd("UNLOCK");
        try{
            this.e(2);
        }finally{
            this.bd("");
        }
    }

    public void ar(string url) {
        this.bc();
        base.l(this.bi().a());
        this.bm(url);
        this.bd("MKCOL");
        try{
            this.e(2);
        }finally{
            this.bd("");
        }
        // A "207" result raises 471; other results pass through to the caller.
        if(this.a9(this.cr()).Equals("207")){
            throw new ips81de(471,"Server error: " + this.cr());
        }
    }

    public void aw(string url) {
        try{
            this.bc();
            // ah is handed to base.al only for this call and replaced with ips81ds.d in finally,
            // even when the request throws.
            base.al(this.ah);
            base.l(this.bi().a());
            this.bm(url);
            this.e(1);
        }finally{
            base.al(ips81ds.d);
        }
    }

    public void a(string url,byte[] data) {
        this.bc();
        // The byte body is cleared in finally, so it never carries over to a later request.
        this.c(data);
        base.l(this.bi().a());
        try{
            base.n(url);
        }finally{
            this.c(ips81ds.b);
        }
    }

    public void aq(string url) {
        try{
            this.bc();
            // Like aw, ah applies only for the duration of base.o and is restored in finally.
            this.br(this.ah);
            base.l(this.bi().a());
            base.o(url);
        }finally{
            this.br(ips81ds.d);
        }
    }

    public void f(string source,string destination) {
        this.SendCopyOrMove("COPY",source,destination);
    }

    public void h(string source,string destination) {
        this.SendCopyOrMove("MOVE",source,destination);
    }

    public void a3(string url) {
        this.bc();
        base.l(this.bi().a());
        this.bm(url);
        this.bd("DELETE");
        try{
            this.e(2);
        }finally{
            this.bd("");
        }
        if(this.a9(this.cr()).Equals("207")){
            throw new ips81de(471,"Server error: " + this.cr());
        }
    }

    public void av(string url) {
        // This body asks for property names only, using the same prefix and namespace attributes
        // as the other builders.
        string prefix=this.d5();
        string body=qk + "<" + prefix + PropfindTag + this.bl() + "><" + prefix + PropNameTag + "/></" + prefix + PropfindTag + ">";
        this.b(url,"PROPFIND",body);
    }

    public void ax(string url) {
        // The body depends on properties: an empty list asks for all properties.
        this.b(url,"PROPFIND",this.BuildPropfind());
    }

    public void @as(string url) {
        this.b(url,"PROPPATCH",this.BuildPropertyUpdate());
    }

    public void az(string url) {
        // resources is cleared first so that only this listing's entries collect, while y is true
        // during the call.
        this.y=true;
        this.resources.Clear();
        this.b(url,"PROPFIND",ips81ds.d);
        this.y=false;
    }

    protected internal nsoftware.core.j2cs.ips81d bi() {
        // Each call starts a fresh copy of otherHeaders, so headers added for one request never
        // leak into the next. Cache-Control is added when b1().e() is non-empty.
        nsoftware.core.j2cs.ips81d headers=new nsoftware.core.j2cs.ips81d(this.otherHeaders);
        if(this.b1().e().Length>0){
            headers.a("Cache-Control: no-cache" + ips81ds.mi);
        }
        return headers;
    }

    private void SendCopyOrMove(string method,string source,string destination) {
        nsoftware.core.j2cs.ips81d headers=this.bi();
        // The Destination value is inserted as given, followed by the same Depth rules as
        // PROPFIND.
        headers.a("Destination: ").a(destination).a(ips81ds.mi);
        this.AppendDepth(headers);
        // The Overwrite header is sent only as T; when overwrite is false the header is left out.
        if(this.overwrite){
            headers.a("Overwrite: ").a("T").a(ips81ds.mi);
        }
        if(this.lockToken.Length>0){
            headers.a("If: (<").a(lockToken).a(">)" + ips81ds.mi);
        }
        // The body is set before bc() runs, and only when extraBody is non-empty.
        if(this.extraBody.Length>0){
            this.c(ips81la.e(this.extraBody));
        }
        this.bc();
        this.bd(method);
        this.bm(source);
        base.l(headers.a());
        try{
            this.e(2);
        }finally{
            this.bd("");
        }
        // As with MKCOL and DELETE, a 207 multistatus means part of the operation failed and is raised.
        if(a9(cr()).Equals("207")){
            throw new ips81de(471,"Server error: " + cr());
        }
    }

    private string BuildLockInfo() {
        nsoftware.core.j2cs.ips81d result=new nsoftware.core.j2cs.ips81d();
        string prefix=this.d5();
        // The root lockinfo tag carries the namespace attributes from bl(), so the prefix from d5
        // resolves within the body.
        result.a(qk).a("<" + prefix + LockInfoTag + this.bl() + ">");
        if(lockScope.Length>0){
            string scope=lockScope;
            // Only the known names exclusive and shared get the DAV prefix. Any other scope text
            // is used verbatim, so with prefix "D:", "exclusive" becomes <D:exclusive/> but
            // "x:foo" stays <x:foo/>.
            if(scope.Equals(ExclusiveScope) || scope.Equals(SharedScope)){
                scope=prefix + scope;
            }
            result.a("<" + prefix + LockScopeTag + ">").a("<" + scope + "/>").a("</" + prefix + LockScopeTag + ">");
        }
        if(lockType.Length>0){
            string type=lockType;
            if(type.Equals(WriteType)){
                type=prefix + type;
            }
            result.a("<" + prefix + LockTypeTag + ">").a("<" + type + "/>").a("</" + prefix + LockTypeTag + ">");
        }
        // The owner element is always written, even when lockOwner is empty.
        result.a("<" + prefix + OwnerTag + ">").a("<" + prefix + HrefTag + ">").a(lockOwner).a("</" + prefix + HrefTag + ">").a("</" + prefix + OwnerTag + ">");
        result.a("</" + prefix + LockInfoTag + ">");
        return result.a();
    }

    protected internal virtual string d5() {
        string prefix="";
        // There is no break, so the last DAV: entry with a non-empty prefix other than xmlns wins.
        // For example, prefix "D" yields "D:", while only the default declaration yields "".
        for(int i=0;i<this.ac.ad();i++){
            ips81ej ns=(ips81ej)this.ac.e(i);
            if(ns.b().Equals(qt) && ns.a().Length>0 && !ns.a().Equals(XmlnsPrefix)){
                prefix=((ips81ej)this.ac.e(i)).a() + ":";
            }
        }
        return prefix;
    }

    private string BuildPropfind() {
        nsoftware.core.j2cs.ips81d result=new nsoftware.core.j2cs.ips81d();
        result.a(qk);
        string prefix=this.d5();
        result.a("<" + prefix + PropfindTag + this.bl() + ">");
        // With no properties listed, allprop is requested. Otherwise each property is named, using
        // PrefixFor(f()) when its f() is non-empty and the DAV prefix otherwise.
        if(this.properties.ad()==0){
            result.a("<" + prefix + AllPropTag + "/>");
        } else {
            result.a("<" + prefix + PropTag + ">");
            for(int i=0;i<this.properties.ad();i++){
                ips81b1 property=this.d(i);
                result.a("<").a((property.f().Length>0)?this.PrefixFor(property.f()):prefix).a(property.e() + "/>");
            }
            result.a("</" + prefix + PropTag + ">");
        }
        result.a("</" + prefix + PropfindTag + ">");
        return result.a();
    }

    private string PrefixFor(string uri) {
        // The first entry for this uri that is not the xmlns default supplies the prefix; when
        // none is found the element is written with ips81ds.d as its prefix.
        for(int i=0;i<this.ac.ad();i++){
            if(((ips81ej)this.ac.e(i)).b().Equals(uri) && !((ips81ej)this.ac.e(i)).a().Equals(XmlnsPrefix)){
                return ((ips81ej)this.ac.e(i)).a() + ":";
            }
        }
        return ips81ds.d;
    }

    private string BuildPropertyUpdate() {
        nsoftware.core.j2cs.ips81d result=new nsoftware.core.j2cs.ips81d();
        string prefix=this.d5();
        result.a(qk);
        result.a("<" + prefix + PropertyUpdateTag + this.bl() + ">");
        bool hasOperation=false;
        // d() indexes PropOperations: 0 skips the property, 1 writes set and 2 writes remove, and
        // each property gets its own wrapper and prop element. For example, a value "x" under set
        // gives <set><prop><name>x</name></prop></set>.
        for(int i=0;i<this.properties.ad();i++){
            int operation=this.d(i).d();
            if(operation==0){
            } else {
                hasOperation=true;
                ips81b1 property=this.d(i);
                result.a("<" + prefix + PropOperations[operation] + ">").a("<" + prefix + PropTag + ">").a("<" + ((property.f().Length>0)?this.PrefixFor(property.f()):prefix) + property.e());
                // Values are inserted without escaping; an empty value produces a self-closing
                // element.
                if(property.c().Length>0){
                    result.a(">" + property.c() + "</" + ((property.f().Length>0)?this.PrefixFor(property.f()):prefix) + property.e() + ">");
                } else {
                    result.a("/>");
                }
                result.a("</" + prefix + PropTag + ">").a("</" + prefix + PropOperations[operation] + ">");
            }
        }
        // A body with no set or remove entries is rejected with 477 before any request is made.
        if(!hasOperation){
            throw new ips81de(477,"PatchProperties cannot be performed when no property operations are specified.");
        }
        result.a("</" + prefix + PropertyUpdateTag + ">");
        return result.a();
    }

    protected internal void b(string url,string method,string body) {
        this.bc();
        nsoftware.core.j2cs.ips81d headers=this.bi();
        this.AppendDepth(headers);
        base.l(headers.a());
        // The body string was already built by the caller, which is why properties and ac can be
        // cleared further down without affecting what is sent.
        q("text/xml; charset=\"utf-8\"");
        this.bd(method);
        this.bm(url);
        this.c(ips81la.e(body));
        // parseState 1 lets d4 pass response data to responseParser, and the finally block returns
        // it to 0.
        this.parseState=1;
        // The property and namespace lists are emptied, and the parser reset, so the response can
        // refill them from scratch.
        this.properties.c(0);
        this.ac.Clear();
        this.responseParser.p();
        try{
            this.e(2);
        }finally{
            this.c(ips81ds.b);
            this.bd("");
            this.parseState=0;
        }
    }

    protected internal void bc() {
        // The stored user and password are passed to the base class overloads here, after
        // base.cj() and before any headers are given to base.l.
        base.cj();
        base.r(user);
        base.p(password);
    }

    public override void d4(int kind,long count,byte[] data) {
        // The event goes to the sink first. Parsing happens only with a sink present, for kind 1,
        // during a b() call, and when a9(cr()) starts with "2".
        if(this.eventSink!=null){
            this.eventSink.d(kind,count,((ips81c2)this).m[kind].a(count),data);
            try{
                // Parser failures are passed to base.g rather than thrown, and any ips81de from
                // the check itself is ignored.
                if(kind==1 && this.parseState==1 && this.a9(this.cr()).StartsWith("2")){
                    try{
                        string text=ips81la.a(data);
                        this.responseParser.s(text);
                    }catch(ips81de ex){
                        base.g(ex);
                    }
                }
            }catch(ips81de){
            }
        }
    }

    public override void e7(string name,int code,string text,string extra) {
        if(this.eventSink!=null){
            this.eventSink.m(name,code,text);
        }
    }

    public override void e6(int code,string text) {
        if(this.eventSink!=null){
            this.eventSink.z(code,text);
        }
    }

    public override void e8(int code,string text) {
        base.e8(code,text);
        if(this.eventSink!=null){
            this.eventSink.aa(code,text);
        }
    }

    public override void fa(string name,string value) {
        // Forwarding happens only while the base field t is null, as in fc below.
        if(this.eventSink!=null && ((ips81ds)this).t==null){
            this.eventSink.e(name,value);
        }
    }

    public override void fb(string name,bool[] flags) {
        if(this.eventSink!=null){
            this.eventSink.d(name,flags);
        }
    }

    public override void fd(string name,int code,string text) {
        if(this.eventSink!=null){
            this.eventSink.n(name,code,text);
        }
    }

    public override void ee(int value) {
        if(this.eventSink!=null){
            this.eventSink.p(value);
        }
    }

    public override void ef(int value) {
        if(this.eventSink!=null){
            this.eventSink.q(value);
        }
    }

    public override void e9(int code,string text) {
        if(this.eventSink!=null){
            this.eventSink.ab(code,text);
        }
    }

    public override void fc(string value1,string value2,string value3,string value4,string value5,bool flag) {
        if(this.eventSink!=null && ((ips81ds)this).t==null){
            this.eventSink.d(value1,value2,value3,value4,value5,flag);
        }
    }

    public void e(string name,string value) {
        if(this.eventSink!=null){
            this.eventSink.f(name,value);
        }
    }

    public virtual void a(string value1,string value2,string value3,string value4,string value5,string value6) {
        // A limit of -1 keeps every resource, a positive limit stops adding at that count, and 0
        // keeps none. For example, with a limit of 2 the third resource is not stored. The event
        // still fires for every resource.
        if(this.maxResources==-1 || this.maxResources>0 && this.resources.ad()<this.maxResources){
            ips81hj resource=new ips81hj(value1,value2,value3,value4,value5,value6);
            this.resources.b(resource);
        }
        if(this.eventSink!=null){
            this.eventSink.a(value1,value2,value3,value4,value5,value6);
        }
    }

    /// <summary>
    /// The XML declaration is placed at the start of every body built here.
    /// </summary>
    protected internal static string qk="<?xml version=\"1.0\" encoding=\"utf-8\"?>";
    private static string PropfindTag="propfind";
    private static string PropertyUpdateTag="propertyupdate";
    private static string PropTag="prop";
    private static string LockInfoTag="lockinfo";
    private static string LockScopeTag="lockscope";
    private static string LockTypeTag="locktype";
    private static string OwnerTag="owner";
    private static string HrefTag="href";
    private static string PropNameTag="propname";
    private static string AllPropTag="allprop";
    protected internal static string qt="DAV:";
    private static string XmlnsPrefix="xmlns";
    private static string ExclusiveScope="exclusive";
    private static string SharedScope="shared";
    private static string WriteType="write";
    /// <summary>
    /// These entries are indexed by a property's d() value; index 0 means no operation and is never
    /// written.
    /// </summary>
    private static string[] PropOperations=new string[]{"", "set", "remove"};

    //fields
private string otherHeaders="";
private string extraBody="";
private string lockToken="";
private string lockScope="";
/// <summary>
/// The initial "write" is replaced by ips81ds.d when the constructor's reset completes.
/// </summary>
private string lockType=ips81bw.WriteType;
private string lockOwner="";
private string lockTimeout="";

    //internal fields
    public bool y=false;

private int depth=0;
/// <summary>
/// This is 1 only while b() runs a request, and 0 otherwise.
/// </summary>
private int parseState=0;
private ips81cs responseParser=null;

protected internal nsoftware.core.j2cs.ips81b ac=new nsoftware.core.j2cs.ips81b();
private nsoftware.core.j2cs.ips81b properties=new nsoftware.core.j2cs.ips81b();
private nsoftware.core.j2cs.ips81b resources=new nsoftware.core.j2cs.ips81b();
/// <summary>
/// -1 means no limit; the value is set only through the MaxResources setting in fk.
/// </summary>
private int maxResources=-1;
private bool overwrite=false;
/// <summary>
/// ah is cleared by the a and b overloads and used by aw and aq for a single request at a time.
/// </summary>
protected internal string ah="";
private string user="";
private string password="";
private ips81gf eventSink=null;
}
}
