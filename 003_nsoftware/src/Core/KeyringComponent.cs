/*
 * Wraps a native PGP keyring (TElPGPKeyring) as a configurable component that imports keys from
 * files, streams, byte arrays or a pinned key, exports them in the same forms, removes them and
 * searches them into a selection. Each import, update, removal and reset is followed by
 * RebuildKeyList, which keeps the publicKeys wrapper collection in step with the keyring's primary
 * keys and subkeys and empties selectedKeys. New wrappers, the selection and the pinned key all
 * take the UseLongKeyIDs and RespectKeyUsage settings, and SetConfig pushes changes to existing
 * ones. Export settings held in fields are copied onto the keyring just before each save. A nested
 * Descriptor2 factory creates instances and supplies the value converter.
 */
using System;
using System.IO;
using SBPGPKeys;

namespace Core
{
/// <summary>
/// Metadata attribute that gives this component the name PGPKeyring.
/// </summary>
[TypeInfoAttribute("PGPKeyring", 514, "")]
public class KeyringComponent : ProviderSettings
{
/// <summary>
/// Set only when the constructor's owner implements IBasicEvents; otherwise it stays null.
/// </summary>
protected internal IBasicEvents owner;
/// <summary>
/// The native keyring that every import, export, search and removal acts on; a failed file or
/// stream import replaces it with a new empty instance.
/// </summary>
protected internal TElPGPKeyring FKeyring;
/// <summary>
/// Wrappers for every primary key and subkey in FKeyring, kept in step by RebuildKeyList;
/// Remove(int) indexes into this list.
/// </summary>
protected internal PgpKeyCollection publicKeys;
/// <summary>
/// Filled only by Select and emptied on every RebuildKeyList, so any change to the keyring drops
/// the current selection.
/// </summary>
protected internal PgpKeyCollection selectedKeys;
/// <summary>
/// Component-owned wrapper built by SetPinnedKey from the caller's key, and disposed when it is
/// replaced, reset or the component is disposed.
/// </summary>
protected internal NativePgpKey pinnedKey;
protected internal bool armor;
protected internal string armorHeaders;
protected internal string armorBoundary;
protected internal bool useLongKeyIDs;
protected internal bool respectKeyUsage;
protected internal bool saveSecretKeySignatures;
protected internal bool saveKeyTrust;
/// <summary>
/// Empties the keyring, syncs the wrappers to it, disposes the pinned key and restores defaults:
/// every flag false except saveKeyTrust, and both armor strings empty. publicKeys and selectedKeys
/// must already exist, because RebuildKeyList uses them.
/// </summary>
internal void ResetSettings()
{
FKeyring.Clear();
RebuildKeyList();
// DisposeAndNull takes an object by ref, so the typed field goes through a local and the result is
// written back; the same pattern recurs throughout.
object oldKey = pinnedKey;
ValueUtilities.DisposeAndNull(ref oldKey);
pinnedKey = (NativePgpKey)oldKey;
armor = false;
armorHeaders = "";
armorBoundary = "";
useLongKeyIDs = false;
respectKeyUsage = false;
saveSecretKeySignatures = false;
saveKeyTrust = true;
}
protected internal void ClearSelection()
{
selectedKeys.Clear();
}
/// <summary>
/// Finds a primary key in FKeyring. A secret key is compared against the secret-key list and any
/// other key against the public list, so the index points into a different list in each case.
/// Subkeys and misses return -1.
/// </summary>
protected internal int FindPinnedKeyIndex(NativePgpKey key)
{
var index = -1;
if (!key.IsSubkey)
{
if (key.IsSecret)
{
int last, i;
last=FKeyring.SecretCount - 1;
for(i=0; i<=last; i++)
{
if (key.NativeSecretKey.Compare(FKeyring.get_SecretKeys(i)))
{
index = i;
break;
}
}
}
else
{
int last, i;
last=FKeyring.PublicCount - 1;
for(i=0; i<=last; i++)
{
if (key.NativePublicKey.Compare(FKeyring[i]))
{
index = i;
break;
}
}
}
}
return index;
}
/// <summary>
/// Locates the keyring entry holding key, always comparing the public part, even for secret keys. A
/// primary key matches a top-level entry and leaves subkeyIndex at -1. A subkey is searched for
/// among each entry's subkeys; a match on the second subkey of the fourth entry returns 3 with
/// subkeyIndex 1. No match returns -1.
/// </summary>
protected internal int FindKeyIndex(NativePgpKey key, ref int subkeyIndex)
{
TElPGPCustomPublicKey publicKey;
bool found;
TElPGPPublicKey keyringKey;
var index = -1;
subkeyIndex = -1;
if (key.IsSecret)
{
if (!key.IsSubkey)
{
publicKey = ((TElPGPSecretKey)key.NativeSecretKey).PublicKey;
}
else
{
publicKey = ((TElPGPSecretSubkey)key.NativeSecretKey).PublicKey;
}
}
else
{
publicKey = key.NativePublicKey;
}
int i, last;
last = FKeyring.PublicCount - 1;
for (i = 0; i<=last; i++)
{
if (!key.IsSubkey)
{
if (publicKey.Compare(FKeyring[i]))
{
index = i;
break;
}
}
else
{
// found carries the inner match out so that the outer loop stops too.
found = false;
keyringKey = FKeyring[i];
int lastSubkey, j;
lastSubkey = keyringKey.SubkeyCount - 1;
for(j=0; j<=lastSubkey; j++)
{
if (publicKey.Compare(keyringKey[j]))
{
index = i;
subkeyIndex = j;
found = true;
break;
}
}
if (found)
break;
}
}
return index;
}
/// <summary>
/// Reverse lookup that finds the wrapper in publicKeys whose public part equals a given native key
/// or subkey, or returns -1. RebuildKeyList uses it to refresh existing wrappers instead of adding
/// duplicates.
/// </summary>
protected internal int FindKeyringKey(TElPGPCustomPublicKey Key)
{
int i;
TElPGPCustomPublicKey publicKey;
var index = -1;
int last;
last = publicKeys.Count - 1;
for(i=0; i<= last; i++)
{
if (publicKeys[i].IsSecret)
{
if (publicKeys[i].IsSubkey)
{
publicKey = ((TElPGPSecretSubkey)publicKeys[i].NativeSecretKey).PublicKey;
}
else
{
publicKey =((TElPGPSecretKey)publicKeys[i].NativeSecretKey).PublicKey;
}
}
else
{
publicKey = publicKeys[i].NativePublicKey;
}
if(publicKey.Compare(Key))
{
index = i;
break;
}
}
return index;
}
/// <summary>
/// Removes either a subkey from its parent entry (through the parent's secret key when it has one)
/// or a whole primary entry, then resyncs the wrappers. A key that isn't found removes nothing, but
/// the rebuild still runs.
/// </summary>
protected internal void RemoveKey(NativePgpKey key)
{
int index;
int subkeyIndex = 0;
index = FindKeyIndex(key, ref subkeyIndex);
if (index > -1)
{
if (subkeyIndex > -1)
{
if (FKeyring[index].SecretKey != null)
FKeyring[index].SecretKey.RemoveSubkey(subkeyIndex);
else
FKeyring[index].RemoveSubkey(subkeyIndex);
}
else
FKeyring.RemovePublicKey(index, true);
}
RebuildKeyList();
}
/// <summary>
/// Aligns publicKeys with FKeyring in two passes without replacing surviving wrappers. The first
/// pass drops wrappers whose key is no longer found. The second pass walks each keyring key and
/// each of its subkeys, refreshing the matching wrapper or appending a new one, so kept wrappers
/// keep their order and new ones go to the end.
/// </summary>
protected internal void RebuildKeyList()
{
int i, index;
var subkeyIndex = 0;
ClearSelection();
if (FKeyring == null)
{
publicKeys.Clear();
return;
}
if (FKeyring.PublicCount > 0)
{
// i advances only when a wrapper is kept, because RemoveAt shifts the next wrapper into slot i.
for (i = 0; i < publicKeys.Count; )
{
var key = publicKeys[i];
index = FindKeyIndex(key, ref subkeyIndex);
if (index > -1)
i++;
else
publicKeys.RemoveAt(i);
}
int last, k;
last = FKeyring.PublicCount - 1;
for (k = 0; k <= last; k++)
{
index = FindKeyringKey(FKeyring[k]);
if (index > -1)
{
publicKeys[index].AssignKey(FKeyring[k]);
}
else
{
// A new wrapper takes the current ID and key-usage settings before AssignKey. If AssignKey throws,
// the half-built wrapper is disposed and the exception rethrown, so nothing is appended.
var key = new NativePgpKey();
try
{
key.ShortKeyIds = useLongKeyIDs;
key.CheckSubkeysFirst = respectKeyUsage;
key.AssignKey(FKeyring[k]);
}
catch
{
object keyObject = key;
ValueUtilities.DisposeAndNull(ref keyObject);
key = (NativePgpKey)keyObject;
throw;
}
publicKeys.AppendReference(key);
}
int lastSubkey, s;
lastSubkey = FKeyring[k].SubkeyCount - 1;
for (s = 0; s <= lastSubkey; s++)
{
index = FindKeyringKey(FKeyring[k][s]);
if (index > -1)
{
// Subkey wrappers are assigned together with their parent key.
publicKeys[index].AssignKey(FKeyring[k][s], FKeyring[k]);
}
else
{
var key = new NativePgpKey();
try
{
key.ShortKeyIds = useLongKeyIDs;
key.CheckSubkeysFirst = respectKeyUsage;
key.AssignKey(FKeyring[k][s], FKeyring[k]);
}
catch
{
object keyObject = key;
ValueUtilities.DisposeAndNull(ref keyObject);
key = (NativePgpKey)keyObject;
throw;
}
publicKeys.AppendReference(key);
}
}
}
}
else
{
// An empty keyring leaves no wrappers.
publicKeys.Clear();
}
}
/// <summary>
/// Returns the collection held in the field; no new collection is built here.
/// </summary>
public PgpKeyCollection GetPublicKeys()
{
var keys = publicKeys;
return keys;
}
public PgpKeyCollection GetSelectedKeys()
{
var keys = selectedKeys;
return keys;
}
public NativePgpKey GetPinnedKey()
{
var key = pinnedKey;
return key;
}
/// <summary>
/// Passing the key that is already pinned does nothing. Otherwise the old pinned key is disposed,
/// and the finally block leaves the field null even if disposal throws. A non-null value is then
/// filled into a new wrapper through CopyFrom, using the current settings, so the component holds
/// its own object separate from the caller's.
/// </summary>
public void SetPinnedKey(NativePgpKey value)
{
if (value != pinnedKey)
{
if (pinnedKey != null)
{
try
{
object oldKey = pinnedKey;
ValueUtilities.DisposeAndNull(ref oldKey);
pinnedKey = (NativePgpKey)oldKey;
}
finally
{
pinnedKey = null;
}
}
if (StreamUtils.IsNotNull(value))
{
pinnedKey = new NativePgpKey();
pinnedKey.ShortKeyIds = useLongKeyIDs;
pinnedKey.CheckSubkeysFirst = respectKeyUsage;
pinnedKey.CopyFrom(value);
}
}
}
/// <summary>
/// Formats the named setting through the converter; names not handled here go to the base class.
/// </summary>
protected internal override string GetConfig(string name)
{
string result;
if (SBStrUtils.__Global.StringEquals(name, "Armor", true))
{
result = GetConverter().FormatBool(armor);
}
else if (SBStrUtils.__Global.StringEquals(name, "ArmorHeaders", true))
{
result = GetConverter().FormatString(armorHeaders);
}
else if (SBStrUtils.__Global.StringEquals(name, "ArmorBoundary", true))
{
result = GetConverter().FormatString(armorBoundary);
}
else if (SBStrUtils.__Global.StringEquals(name, "UseLongKeyIDs", true))
{
result = GetConverter().FormatBool(useLongKeyIDs);
}
else if (SBStrUtils.__Global.StringEquals(name, "RespectKeyUsage", true))
{
result = GetConverter().FormatBool(respectKeyUsage);
}
else if (SBStrUtils.__Global.StringEquals(name, "SaveSecretKeySignatures", true))
{
result = GetConverter().FormatBool(saveSecretKeySignatures);
}
else if (SBStrUtils.__Global.StringEquals(name, "SaveKeyTrust", true))
{
result = GetConverter().FormatBool(saveKeyTrust);
}
else
{
result = base.GetConfig(name);
}
return result;
}
/// <summary>
/// Stores a setting given as text. Armor and UseLongKeyIDs are parsed with ParseBoolValueOr and a
/// false fallback argument, the other flags with ParseBoolValue, and unknown names go to the base
/// class.
/// </summary>
protected internal override void SetConfig(string name, string value)
{
if (SBStrUtils.__Global.StringEquals(name, "Armor", true))
{
armor = GetConverter().ParseBoolValueOr(value, false);
}
else if (SBStrUtils.__Global.StringEquals(name, "ArmorHeaders", true))
{
armorHeaders = GetConverter().FormatRaw(value);
}
else if (SBStrUtils.__Global.StringEquals(name, "ArmorBoundary", true))
{
armorBoundary = GetConverter().FormatRaw(value);
}
else if (SBStrUtils.__Global.StringEquals(name, "UseLongKeyIDs", true))
{
useLongKeyIDs = GetConverter().ParseBoolValueOr(value, false);
// The pinned key, the existing wrappers and the selection are updated as well, so they match
// wrappers created after the change.
if (pinnedKey != null)
pinnedKey.ShortKeyIds = useLongKeyIDs;
int i, last;
last = publicKeys.Count - 1;
for (i = 0; i <= last; i++)
{
publicKeys[i].ShortKeyIds = useLongKeyIDs;
}
last = selectedKeys.Count - 1;
for (i = 0; i <= last; i++)
{
selectedKeys[i].ShortKeyIds = useLongKeyIDs;
}
}
else if (SBStrUtils.__Global.StringEquals(name, "RespectKeyUsage", true))
{
respectKeyUsage = GetConverter().ParseBoolValue(value);
if (pinnedKey != null)
pinnedKey.CheckSubkeysFirst = respectKeyUsage;
int i, last;
last = publicKeys.Count - 1;
for (i = 0; i <= last; i++)
{
publicKeys[i].CheckSubkeysFirst = respectKeyUsage;
}
last = selectedKeys.Count - 1;
for (i = 0; i <= last; i++)
{
selectedKeys[i].CheckSubkeysFirst = respectKeyUsage;
}
}
else if (SBStrUtils.__Global.StringEquals(name, "SaveSecretKeySignatures", true))
{
saveSecretKeySignatures = GetConverter().ParseBoolValue(value);
}
else if (SBStrUtils.__Global.StringEquals(name, "SaveKeyTrust", true))
{
saveKeyTrust = GetConverter().ParseBoolValue(value);
}
else
{
base.SetConfig(name, value);
}
}
/// <summary>
/// Clears the base state first, then resets the keyring and the settings.
/// </summary>
protected internal override void ClearState()
{
base.ClearState();
ResetSettings();
}
/// <summary>
/// The collections have to be created before ResetSettings, which clears the keyring and rebuilds
/// through them.
/// </summary>
public KeyringComponent(object owner, object container) : base(owner, container)
{
if (owner is IBasicEvents)
{
this.owner = (IBasicEvents)owner;
}
FKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
publicKeys = new PgpKeyCollection();
selectedKeys = new PgpKeyCollection();
pinnedKey = null;
ResetSettings();
}
/// <summary>
/// The finally block releases the collections, the pinned key and the base class even if disposing
/// the keyring throws.
/// </summary>
public override void DisposeManaged()
{
try
{
object keyring = FKeyring;
ValueUtilities.DisposeAndNull(ref keyring);
FKeyring = (TElPGPKeyring)keyring;
}
finally
{
object item = publicKeys;
ValueUtilities.DisposeAndNull(ref item);
publicKeys = (PgpKeyCollection)item;
item = selectedKeys;
ValueUtilities.DisposeAndNull(ref item);
selectedKeys = (PgpKeyCollection)item;
item = pinnedKey;
ValueUtilities.DisposeAndNull(ref item);
pinnedKey = (NativePgpKey)item;
base.DisposeManaged();
}
}
public static void RegisterSelf()
{
Register(Descriptor2.Instance32);
}
public static void UnregisterSelf()
{
Unregister(Descriptor2.Instance32);
}
/// <summary>
/// Rejects a non-empty name for a file that doesn't exist; an empty name still reaches Load. If
/// loading or rebuilding fails, the keyring is disposed and replaced by a new empty one and the
/// wrappers are rebuilt, so keys loaded earlier are lost, and the error is rethrown with a message.
/// </summary>
[MethodInfoAttribute("ImportFromFile")]
public void ImportFromFile(string fileName)
{
if (!ValueUtilities.IsNullOrEmptyString(fileName) && !File.Exists(fileName))
ValueUtilities.ThrowWithCode(27262977, "The keyring file does not exist or cannot be accessed");
try
{
// The file goes in the first path argument with an empty second one; ExportToFile writes secret
// output through the second argument.
FKeyring.Load(fileName, "", false);
RebuildKeyList();
}
catch (Exception ex)
{
object keyring = FKeyring;
ValueUtilities.DisposeAndNull(ref keyring);
FKeyring = (TElPGPKeyring)keyring;
FKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
RebuildKeyList();
StreamUtils.ThrowWithMessage(ex, "Failed to load the keyring");
}
}
/// <summary>
/// Same load, rebuild and reset-on-failure steps as ImportFromFile, reading from a single stream.
/// </summary>
[MethodInfoAttribute("ImportFromStream")]
public void ImportFromStream(Stream stream)
{
try
{
FKeyring.Load(stream, (Stream)null, false);
RebuildKeyList();
}
catch (Exception ex)
{
object keyring = FKeyring;
ValueUtilities.DisposeAndNull(ref keyring);
FKeyring = (TElPGPKeyring)keyring;
FKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
RebuildKeyList();
StreamUtils.ThrowWithMessage(ex, "Failed to load the keyring");
}
}
/// <summary>
/// Rejects null or empty data. The bytes are copied into a memory stream and loaded. Unlike the
/// file and stream imports, a failure here is not caught, so the keyring is not reset; the stream
/// is disposed either way.
/// </summary>
[MethodInfoAttribute("ImportBytes")]
public void ImportBytes(byte[] data)
{
int length;
if (data != null)
length = data.Length;
else
length = 0;
if (length > 0)
{
MemoryStream stream = new MemoryStream();
try
{
stream.Write(data, 0, data != null ? data.Length : 0);
// Write leaves the position at the end, so the stream is rewound for Load to read the data.
stream.Position = 0;
FKeyring.Load(stream, (Stream)null, false);
RebuildKeyList();
}
finally
{
object streamObject = stream;
ValueUtilities.DisposeAndNull(ref streamObject);
stream = (MemoryStream)streamObject;
}
}
else
{
ValueUtilities.ThrowWithCode(1048577, "Key data is empty");
}
}
/// <summary>
/// Adds the pinned key as a secret or public entry. It needs a pinned primary key that has a native
/// secret or public key; subkeys are refused.
/// </summary>
[MethodInfoAttribute("ImportPinned")]
public void ImportPinned()
{
if (pinnedKey == null)
ValueUtilities.ThrowWithCode(1048578, "This operation requires a key to be pinned");
if (pinnedKey.NativeSecretKey == null && pinnedKey.NativePublicKey == null)
ValueUtilities.ThrowWithCode(27262978, "Invalid locked key");
if (pinnedKey.IsSubkey)
ValueUtilities.ThrowWithCode(27262982, "The operation is not supported on a subkey");
if (pinnedKey.IsSecret)
FKeyring.AddSecretKey((TElPGPSecretKey)pinnedKey.NativeSecretKey);
else
FKeyring.AddPublicKey((TElPGPPublicKey)pinnedKey.NativePublicKey);
RebuildKeyList();
}
/// <summary>
/// Runs the same checks as ImportPinned, then overwrites the matching entry with the pinned key's
/// data. The index from FindPinnedKeyIndex refers to the secret list for secret keys. A key that
/// isn't in the keyring raises an error and changes nothing.
/// </summary>
[MethodInfoAttribute("UpdatePinned")]
public void UpdatePinned()
{
if (pinnedKey == null)
ValueUtilities.ThrowWithCode(1048578, "This operation requires a key to be pinned");
if (pinnedKey.NativeSecretKey == null && pinnedKey.NativePublicKey == null)
ValueUtilities.ThrowWithCode(27262978, "Invalid locked key");
if (pinnedKey.IsSubkey)
ValueUtilities.ThrowWithCode(27262982, "The operation is not supported on a subkey");
int index = FindPinnedKeyIndex(pinnedKey);
if (index > -1)
{
if (pinnedKey.IsSecret)
FKeyring.get_SecretKeys(index).Assign(pinnedKey.NativeSecretKey);
else
FKeyring[index].Assign(pinnedKey.NativePublicKey);
RebuildKeyList();
}
else
ValueUtilities.ThrowWithCode(27262978, "Key not found in keyring");
}
/// <summary>
/// Copies the export settings onto the keyring before saving. Armor headers and boundary are
/// applied only when non-empty, so an empty setting leaves the keyring's earlier value. secret
/// sends output through the second argument instead of the first.
/// </summary>
[MethodInfoAttribute("ExportToFile")]
public void ExportToFile(string fileName, bool secret)
{
if (ValueUtilities.IsNullOrEmptyString(fileName))
ValueUtilities.ThrowWithCode(1048577, "The filename is not set");
if (armorHeaders != null ? armorHeaders.Length > 0 : false)
FKeyring.ArmorHeaders.Text = armorHeaders;
if (armorBoundary != null ? armorBoundary.Length > 0 : false)
FKeyring.ArmorBoundary = armorBoundary;
FKeyring.SaveSecretKeySignatures = saveSecretKeySignatures;
FKeyring.WriteTrust = saveKeyTrust;
if (secret)
FKeyring.Save("", fileName, armor);
else
FKeyring.Save(fileName, "", armor);
}
/// <summary>
/// Same as ExportToFile but writes to a caller-supplied stream, which must not be null.
/// </summary>
[MethodInfoAttribute("ExportToStream")]
public void ExportToStream(Stream stream, bool secret)
{
if (stream == null)
ValueUtilities.ThrowWithCode(1048577, "No output stream provided");
if (armorHeaders != null ? armorHeaders.Length > 0 : false)
FKeyring.ArmorHeaders.Text = armorHeaders;
if (armorBoundary != null ? armorBoundary.Length > 0 : false)
FKeyring.ArmorBoundary = armorBoundary;
FKeyring.SaveSecretKeySignatures = saveSecretKeySignatures;
FKeyring.WriteTrust = saveKeyTrust;
if (secret)
FKeyring.Save((Stream)null, stream, armor);
else
FKeyring.Save(stream, (Stream)null, armor);
}
/// <summary>
/// Saves to a memory stream, rewinds it, and copies its full length into an array sized to match.
/// </summary>
[MethodInfoAttribute("ExportBytes")]
public byte[] ExportBytes(bool secret)
{
MemoryStream stream = new MemoryStream();
byte[] result = null;
try
{
if (armorHeaders != null ? armorHeaders.Length > 0 : false)
FKeyring.ArmorHeaders.Text = armorHeaders;
if (armorBoundary != null ? armorBoundary.Length > 0 : false)
FKeyring.ArmorBoundary = armorBoundary;
FKeyring.SaveSecretKeySignatures = saveSecretKeySignatures;
FKeyring.WriteTrust = saveKeyTrust;
if (secret)
FKeyring.Save((Stream)null, stream, armor);
else
FKeyring.Save(stream, (Stream)null, armor);
stream.Position = 0;
result = ValueUtilities.ResizeBytes(result, (int)stream.Length);
stream.Read(result, 0, null != result ? result.Length : 0);
}
finally
{
object streamObject = stream;
ValueUtilities.DisposeAndNull(ref streamObject);
stream = (MemoryStream)streamObject;
}
return result;
}
/// <summary>
/// Rebuilds selectedKeys from FKeyring.ListKeys for the filter. Secret keys are always wrapped,
/// public keys only when secretOnly is false. A maxCount of zero or less means no limit; with
/// maxCount 2, the loop stops right after the second wrapper is added. The temporary list is
/// disposed in the finally block.
/// </summary>
[MethodInfoAttribute("Select")]
public void Select(string filter, bool secretOnly, int maxCount)
{
ClearSelection();
int i;
SBLists.ArrayList keys = new SBLists.ArrayList();
NativePgpKey key;
object keyObject;
try
{
FKeyring.ListKeys(false, filter, ref keys);
for (i = 0; i <= keys.Count - 1; i++)
{
if (keys[i] is TElPGPSecretKey)
{
key = new NativePgpKey();
try
{
key.ShortKeyIds = useLongKeyIDs;
key.CheckSubkeysFirst = respectKeyUsage;
key.AssignKey((TElPGPSecretKey)keys[i]);
}
catch
{
keyObject = key;
ValueUtilities.DisposeAndNull(ref keyObject);
key = (NativePgpKey)keyObject;
throw;
}
selectedKeys.AppendReference(key);
if (maxCount > 0 && selectedKeys.Count >= maxCount)
break;
}
if (!secretOnly && keys[i] is TElPGPPublicKey)
{
key = new NativePgpKey();
try
{
key.ShortKeyIds = useLongKeyIDs;
key.CheckSubkeysFirst = respectKeyUsage;
key.AssignKey((TElPGPPublicKey)keys[i]);
}
catch
{
keyObject = key;
ValueUtilities.DisposeAndNull(ref keyObject);
key = (NativePgpKey)keyObject;
throw;
}
selectedKeys.AppendReference(key);
if (maxCount > 0 && selectedKeys.Count >= maxCount)
break;
}
}
}
finally
{
keyObject = keys;
ValueUtilities.DisposeAndNull(ref keyObject);
keys = (SBLists.ArrayList)keyObject;
}
}
/// <summary>
/// index must fall inside publicKeys; the wrapper there can be a primary key or a subkey, and
/// RemoveKey deletes the matching keyring entry.
/// </summary>
[MethodInfoAttribute("Remove")]
public void Remove(int index)
{
if (index >= 0 && index < publicKeys.Count)
{
var key = publicKeys[index];
RemoveKey(key);
}
else
ValueUtilities.ThrowWithCode(1048577, "Invalid key index");
}
/// <summary>
/// Looks up the wrapper with FindKeyByName and removes it; no match raises an error.
/// </summary>
[MethodInfoAttribute("RemoveByID")]
public void RemoveByID(string keyID)
{
var key = publicKeys.FindKeyByName(keyID);
if (key != null)
{
RemoveKey(key);
}
else
ValueUtilities.ThrowWithCode(1048577, "No key found with the specified key ID");
}
public PgpKeyCollection PublicKeys
{
get
{
var keys = GetPublicKeys();
return keys;
}
}
public PgpKeyCollection SelectedKeys
{
get
{
var keys = GetSelectedKeys();
return keys;
}
}
public NativePgpKey PinnedKey
{
get
{
var key = GetPinnedKey();
return key;
}
set
{
SetPinnedKey(value);
}
}
/// <summary>
/// Every instance uses the single shared Descriptor2 instance as its converter.
/// </summary>
public override ComponentBase.ValueConverter GetConverter()
{
return Descriptor2.Instance32;
}
public static void Register(ComponentBase.ValueConverter converter)
{
ProviderSettings.ProviderFactory.Instance.Open2();
}
public static void Unregister(ComponentBase.ValueConverter converter)
{
ProviderSettings.ProviderFactory.Instance.Close2();
}
/// <summary>
/// Factory for this component: its static constructor creates the one shared instance, and
/// CreateComponent builds a KeyringComponent from owner and container.
/// </summary>
public class Descriptor2 : ProviderSettings.ProviderFactory
{
public static readonly Descriptor2 Instance32;
protected internal Descriptor2()
{
}
static Descriptor2()
{
Instance32 = new Descriptor2();
}
public override Type GetComponentType()
{
return typeof(KeyringComponent);
}
public override object CreateComponent(object owner, object container)
{
return new KeyringComponent(owner, container);
}
public override void Open2()
{
KeyringComponent.Register(this);
}
public override void Close2()
{
KeyringComponent.Unregister(this);
}
}
}
}
