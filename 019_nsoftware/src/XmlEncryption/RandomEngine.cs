/*
 * Produces random bytes and bounded integers from one of five numbered algorithms, with setters
 * that configure the algorithm, range, seed and byte count. Generators are built lazily: changing
 * the algorithm or seed, calling Reset, or changing UseFIPSCompliantAPI clears the initialized
 * flag, and the next GetBytesAsync or GetIntAsync rebuilds the engine before drawing. Byte results
 * stay raw in randomBytes and are encoded with outputEncoding only when GetRandomBytes is called.
 * When Constants.x is true, only algorithm 3 gets past initialization.
 */
using System;
using System.Threading.Tasks;
namespace XmlEncryption {
internal sealed class RandomEngine : Constants { // RNG

  private int algorithm;
  private int maxValue;
  private int minValue;
  private int bytesLength;
  private int lastValue;
  /// <summary>
  /// 0 means the engine for the current algorithm must be rebuilt before the next draw; 1 means it
  /// is ready.
  /// </summary>
  private int initialized; // needsInit
  private IsaacEngine isaac;
  private Rc4Engine rc4;
  private Argon2Engine rng;
  internal System.Random fallbackRandom;
  private int outputEncoding;
  private ByteBuffer3 seed = new ByteBuffer3();
  private ByteBuffer2 randomBytes = new ByteBuffer2();
  private ByteBuffer2 encodedBytes = new ByteBuffer2();
  private GeneratorSettings settings = null;

  /// <summary>
  /// Only a GeneratorSettings argument is kept; e goes to the base. Reset sets the defaults: range
  /// 0 to 100 and 16 bytes.
  /// </summary>
  public RandomEngine(object a, object e) : base(e){ // RNG

    if (a is GeneratorSettings) {
      settings = (GeneratorSettings)a;
    }

    this.Reset();
    outputEncoding = 0;
  }

  public void SetAlgorithm(int a) {
    // Setting the same algorithm again keeps the running generator's state. Only a real change
    // forces a rebuild.
    if (!(this.algorithm == a)) {
      this.MarkUninitialized();
      this.algorithm = a;
    }
  }

  public int GetAlgorithm() {
    return this.algorithm;
  }

  public void SetMaxValue(int a) {
    this.maxValue = a;
  }

  public int GetMaxValue() {
    return this.maxValue;
  }

  public void SetMinValue(int a) {
    this.minValue = a;
  }

  public int GetMinValue() {
    return this.minValue;
  }

  public void SetBytesLength(int a) {
    this.bytesLength = a;
  }

  public int GetBytesLength() {
    return this.bytesLength;
  }

  public void SetSeed(byte[] a) {
    // Any new seed forces a rebuild, even an identical one, so the next draw restarts from this
    // seed.
    this.MarkUninitialized();
    this.seed.o(a);
  }

  public byte[] GetSeedBytes() {
    return this.seed.xg();
  }

  public int GetLastValue() {
    return this.lastValue;
  }

  public byte[] GetRandomBytes() {
    // Each call re-encodes the current raw bytes. Switching OutputEncoding between calls changes
    // the result without drawing again.
    this.encodedBytes.U();
    this.encodedBytes.o(BufferCipher.p(outputEncoding, this.randomBytes.m(), 0, this.randomBytes.v()));
    return this.encodedBytes.m();
  }
  /* Async methods */
  public async Task GetBytesAsync() {
    // This is checked before lazy initialization, so a negative length fails without building an
    // engine.
    if (bytesLength < 0) {
      throw new ArchiveException(105, "RandBytesLength must not be negative.");
    }
    if (this.initialized == 0) {
      this.InitializeGenerator();
      this.initialized = 1;
    }
    // The buffer is resized only when the requested length differs. Otherwise each algorithm
    // overwrites the same array in place.
    if (randomBytes.v() != bytesLength) {
      randomBytes.S(bytesLength);
    }
    byte[] bytes = this.randomBytes.m();
    int algo = this.algorithm;
    switch (algo) {
      case 1 :
        rng.j(bytes, 0, bytes.Length);
        randomBytes.Y(bytes, bytes.Length);
        break;
      case 0 :
        if (Constants.x) throw new ArchiveException("ISAAC is not supported in FIPS compliant mode.");
        isaac.p(ref bytes);
        randomBytes.o(bytes);
        break;
      case 2 :
        this.fallbackRandom.NextBytes(bytes);
        randomBytes.o(bytes);
        break;
      case 3 :
        rng.j(bytes, 0, bytes.Length);
        randomBytes.o(bytes);
        break;
      case 4 :
        if (Constants.x) throw new ArchiveException("RC4Random is not supported in FIPS compliant mode.");
        rc4.GetBytes(bytes);
        randomBytes.o(bytes);
        break;
      default :
        throw new ArchiveException(101, "Unsupported algorithm.");
    }
  } // -- random_bytes
  
  public async Task GetIntAsync() {
    if (this.initialized == 0) {
      this.InitializeGenerator();
      this.initialized = 1;
    }
    byte[] bytes = new byte[4];
    int algo = this.algorithm;
    switch (algo) {
      case 1 :
        this.rng.j(bytes, 0, bytes.Length);
        this.lastValue = BufferCipher.P(bytes, 0, bytes.Length);
        break;
      case 0 :
        if (Constants.x) throw new ArchiveException("ISAAC is not supported in FIPS compliant mode.");
        this.lastValue = this.isaac.c();
        break;
      case 2 :
        this.lastValue = this.fallbackRandom.Next();
        break;
      case 3 :
        this.rng.j(bytes, 0, bytes.Length);
        this.lastValue = BufferCipher.P(bytes, 0, bytes.Length);
        break;
      case 4 :
        if (Constants.x) throw new ArchiveException("RC4Random is not supported in FIPS compliant mode.");
        this.rc4.GetBytes(bytes);
        this.lastValue = BufferCipher.P(bytes, 0, bytes.Length);
        break;
      default :
        throw new ArchiveException(101, "Unsupported algorithm.");
    }
    // The raw draw can fall anywhere in the int range. FitToRange folds it into [minValue,
    // maxValue).
    this.lastValue = this.FitToRange(this.lastValue, this.minValue, this.maxValue);
  } // -- random_int
  
  public async Task ResetAsync() {
    this.Reset();
  } // -- reset
  
  protected internal override async Task<string> HandlePropertyAsync(PropertyRequest a){ // SetValue
    // Reading RC4SArray returns the RC4 permutation. Writing it falls through to return "" and
    // changes nothing.
    if (a.p("RC4SArray")){
      if (a.b()){
        ByteBuffer3 localData = new ByteBuffer3();
        this.WriteRc4State(localData);
        return localData.xw() ?? "";
      }
    }else if (a.p("OutputEncoding")){
      if (a.b()){
        return outputEncoding.ToString();
      }else{
        this.outputEncoding = a.o();
      }
    }else if (a.p("UseFIPSCompliantAPI")){
      if (a.b()){
        return await base.HandlePropertyAsync(a);
      }else{
        // Only a real change is passed to the base. It also clears the initialized flag, so the
        // algorithm is checked again on the next draw.
        if (Constants.x != a.c()){
          await base.HandlePropertyAsync(a);
          this.initialized = 0;
        }
      }
    }else if (a.p("ClearMyCryptoRND") && a.c()){
      Argon2Engine.z();
    }else{
      return await base.HandlePropertyAsync(a);
    }
    return "";
  } // SetValue
  protected internal void Reset(){ // initialize
    this.MarkUninitialized();
    this.maxValue = 100;
    this.minValue = 0;
    this.seed.xF();
    this.bytesLength = 16;
    this.lastValue = 0;
    this.randomBytes.U();
  }

  private void EnsureSeed(){
    // An empty seed is passed to BufferCipher.S with 256 before any engine reads it, so seeded
    // algorithms never start from no material.
    if (!(this.seed.xu() > 0)) {
      BufferCipher.S(this.seed, 256);
    }
  } // -- init_key

  private void InitializeGenerator(){
    // The range is checked even for byte generation, so min >= max blocks GetBytesAsync too.
    if (!(this.minValue < this.maxValue)) {
      throw new ArchiveException(105, "Min must be less than max.");
    }
    this.EnsureSeed();
    if (Constants.x && !(this.algorithm == 3)) {
      throw new ArchiveException("FIPS does not support this algorithm.");
    }
    if (this.algorithm == 0) {
      // The ISAAC instance is reused and only reseeded. Algorithms 1 and 3 get a new engine that
      // ignores the seed.
      if (this.isaac == null) {
        this.isaac = new IsaacEngine();
      }
      this.isaac.G(this.seed.xg());
    }else if (this.algorithm == 2) {
      // A nonzero xz() value seeds System.Random directly. Otherwise a value is computed from the
      // seed bytes.
      this.fallbackRandom = new System.Random(this.seed.xz() != 0 ? this.seed.xz() : StringUtils.U(this.seed.xg(), 0, this.seed.xu()));
    }else if (this.algorithm == 3 || this.algorithm == 1) {
      this.rng = new Argon2Engine();
      this.rng.ha("rng");
    }else if (this.algorithm == 4) {
      this.rc4 = new Rc4Engine();
      this.rc4.b(this.seed.xg());
    }
  } // -- init_rand

  private int FitToRange(int a, int e, int i){
    if (!(e < i)) {
      throw new ArchiveException(105, "Min must be less than max.");
    }
    // Values already in [e, i) pass unchanged. Others are reduced as unsigned. For example, with
    // a=-5 and the range 0 to 100, (uint)-5 is 4294967291, and 4294967291 % 100 = 91, giving 91.
    if (a < i && !(a < e)) {
      return a;
    }
    return (int)((uint)a % (uint)(i - e)) + e;
  } // -- next

  private void MarkUninitialized() {
    this.initialized = 0;
  } // -- reset

  private void WriteRc4State(ByteBuffer3 a){
    if (Constants.x) throw new ArchiveException("RC4Random is not supported in FIPS compliant mode.");
    if (this.algorithm == 4) {
      int[] array = null;
      Rc4Engine engine = new Rc4Engine();
      // Before first use, a throwaway engine keyed with the seed reports the starting permutation
      // without touching rc4.
      if (this.initialized == 0) {
        engine.b(this.seed.xg());
        array = engine.Y();
      }else {
        array = this.rc4.Y();
      }
      if (array != null) {
        byte[] array2 = new byte[256];
        // Each state entry is masked to its low 8 bits to fit one byte. For any algorithm other
        // than 4, the buffer stays empty.
        for (int i = 0; i < 256; i++) {
          array2[i] = (byte)(array[i] & 255);
        }
        BufferCipher.Y(array2, 256, a);
      }
    }
  } // -- write_RC4SArray
}
}
