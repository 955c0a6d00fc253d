/*
 * Wraps members inherited from ru in async methods that write named properties, values and nested
 * objects, skipping empty input where a flag or rule says so. Each property write calls sf with
 * the name first and then l with the value and a kind code: 2 for string values, 3 for numbers and
 * 4 for raw text. WriteMetadataAsync builds a nested metadata object out of these calls.
 */
using System;                               
using System.Threading.Tasks;

namespace zalveZo {
internal sealed class hv : ru {

  public async Task WriteValueAsync(string value, bool writeEmpty) {
    // An empty value is skipped unless writeEmpty is true, so nothing at all is written.
    if (value.Length == 0 && !writeEmpty) return;
    await l(value, 2);
  }

  public async Task WriteStringPropertyAsync(string name, string value) {
    // Defaults writeEmpty to false, so an empty value drops both the name and the value.
    await WriteStringPropertyAsync(name, value, false);
  }
  public async Task WriteStringPropertyAsync(string name, string value, bool writeEmpty) {
    if (value.Length == 0 && !writeEmpty) return;
    await sf(name);
    await l(value, 2);
  }
  public async Task WriteRawPropertyAsync(string name, string value) {
    await sf(name);
    await l(value, 4);
  }
  public async Task WriteNumberPropertyAsync(string name, string value) {
    // Number properties have no writeEmpty option: an empty string writes neither the name nor the
    // value.
    if (value.Length == 0) return;
    await sf(name);
    await l(value, 3);
  }
  public string WriteAndGetText(string value) {
    y(value);
    return qD();
  }

  public async Task WritePropertyNameAsync(string name) {
    await sf(name);
  }


  public async Task StartAsync() {
    await qa();
  }


  public async Task StartObjectAsync() {
    await bb();
  }

  public async Task EndObjectAsync() {
    await bt();
  }

  public async Task FinishAsync() {
    await bP();
  }

  public async Task FlushAsync() {
    await by();
  }

  public async Task LoadDataAsync(byte[] data) {
    var content = bjj.D(data);
    await qa();
    s(true);
    e(3);
    // The decoded content and the trailing y call happen only when content is non-empty; qa,
    // s(true) and e(3) run every time.
    if (content.Length > 0) {
      D(content);
      await qc();
      y("/json");
    }
  }

  public async Task WriteMetadataAsync(int attributes, string creationTime, string modificationTime, string lastAccessTime) {
    // Returns without writing when attributes is zero and all three times are empty; for example
    // (0, "", "", "") emits no metadata key.
    if (attributes == 0 && creationTime.Length <= 0 && modificationTime.Length <= 0 && lastAccessTime.Length <= 0) return;
    await sf("metadata");
    await StartObjectAsync();
    string attributeText;
    // Zero becomes an empty string, which WriteNumberPropertyAsync then skips; for example,
    // attributes 32 writes "32".
    if (attributes != 0) attributeText = attributes.ToString(); else attributeText = "";
    await WriteNumberPropertyAsync("attributes", attributeText);
    await WriteNumberPropertyAsync("creationTime", creationTime);
    await WriteNumberPropertyAsync("modificationTime", modificationTime);
    await WriteNumberPropertyAsync("lastAccessTime", lastAccessTime);
    await EndObjectAsync();
  }

  public async Task WriteMetadataAsync(string creationTime, string modificationTime, string lastAccessTime) {
    // Passes zero attributes, so only the non-empty times appear.
    await WriteMetadataAsync(0, creationTime, modificationTime, lastAccessTime);
  }

  }

}
