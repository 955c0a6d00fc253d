/*
 * Delegate types for public-key events; handlers for add, list, list-attributes and remove report
 * their status by writing the ref ErrorCode and Comment.
 */
using System;

namespace SBSSHPubKeyCommon {
public delegate void TSBSSHPublicKeyAddEvent(System.Object Sender, SBSSHKeyStorage.TElSSHKey Key, TElSSHPublicKeyAttributes Attributes, bool Overwrite, ref int ErrorCode, ref string Comment);

public delegate void TSBSSHPublicKeyAttributeEvent(System.Object Sender, string Attr, bool Compulsory);

public delegate void TSBSSHPublicKeyAttrubuteSupportedEvent(System.Object Sender, string Attr, ref bool Supported);

public delegate void TSBSSHPublicKeyErrorEvent(System.Object Sender, int ErrorCode, string Comment);

public delegate void TSBSSHPublicKeyInvalidReplyEvent(System.Object Sender);

public delegate void TSBSSHPublicKeyListAttributesEvent(System.Object Sender, SBStringList.TElStringList Names, SBUtils.TElBits Compulsories, ref int ErrorCode, ref string Comment);

public delegate void TSBSSHPublicKeyListEvent(System.Object Sender, SBLists.ArrayList Keys, SBLists.ArrayList Attributes, ref int ErrorCode, ref string Comment);

public delegate void TSBSSHPublicKeyPublicKeyEvent(System.Object Sender, SBSSHKeyStorage.TElSSHKey Key, TElSSHPublicKeyAttributes Attributes);

/// <summary>
/// Written is ref here, unlike the out Written of TSSHReceiveEvent, so it keeps the caller's value
/// if no handler assigns it.
/// </summary>
public delegate void TSBSSHPublicKeyReceiveEvent(System.Object Sender, ref byte[] Buffer, int MaxSize, ref int Written);

public delegate void TSBSSHPublicKeyRemoveEvent(System.Object Sender, SBSSHKeyStorage.TElSSHKey Key, ref int ErrorCode, ref string Comment);

/// <summary>
/// Buffer comes with Offset and Size, so a handler gets a region of the array, such as Offset 4 and
/// Size 10 for indexes 4 to 13.
/// </summary>
public delegate void TSBSSHPublicKeySendEvent(System.Object Sender, byte[] Buffer, int Offset, int Size);

public delegate void TSBSSHPublicKeyStatusEvent(System.Object Sender, int Status, string Descr, string Tag);
}
