/*
 * Declares the abstract TElDropboxDataStorageSharedObject, which derives from
 * TElDropboxDataStorageObject and adds only a parameterless constructor.
 */
using SBJSON;
using SBDataStorage;
using SBMessages;
using SBPGPKeys;
using SBStrUtils;
using SBUtils;
using SBVCard;
using SBX509;

namespace SBDropboxDataStorage {
public abstract class TElDropboxDataStorageSharedObject : TElDropboxDataStorageObject {
    public TElDropboxDataStorageSharedObject() {
    }
}
}
