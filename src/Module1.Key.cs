using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Aladdin.HASP;

// The key map, the key objects and the queries of the key runtime.
// ChaspMapImpl: +0 critical section, +40 entry vector. ChaspMapEntry: +0 generation, +8 key.
// ChaspImpl (the key): +0 login handle, +4 feature, +8 logged-in flag, +12 reference count.
// ChaspBase: +0 type_info*, +8 handle (+0 slot index, +4 slot generation, +8 reserved).
internal partial class Module1
{
    [FixedAddressValueType]
    internal static unsafe ChaspMapImpl* keyMap;

    internal static unsafe ChaspMapImpl* MapImplInstance()
    {
        if (keyMap == null)
        {
            // 72 bytes hold the critical section at +0 and the entry vector at +40 (+48 first, +56
            // last, +64 end of storage). Zeroing first leaves the vector empty with null pointers.
            ChaspMapImpl* map = (ChaspMapImpl*)@new(72ul);
            memset(map, 0, 72ul);
            InitializeCriticalSection((_RTL_CRITICAL_SECTION*)map);
            // Slot 0 stays reserved, so index 0 in a handle always means "no key".
            ChaspMapEntry reserved;
            memset(&reserved, 0, 16ul);
            EntryVectorPushBack((std.dw*)((byte*)map + 40), &reserved);
            keyMap = map;
            // The teardown goes on the process exit list, not the app-domain one, so it runs from
            // _exit_callback.
            RegisterExitCallback(ref __onexit_process_first, ref __onexit_process_last, ref __exit_list_size_process, &MapTeardown);
        }
        return keyMap;
    }

    internal static unsafe void MapTeardown()
    {
        // keyMap is cleared before the free, so a later MapImplInstance builds a new map and does
        // not reuse the freed one.
        ChaspMapImpl* map = keyMap;
        keyMap = null;
        EntryVectorDestruct((std.dw*)((byte*)map + 40));
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)map);
        delete(map);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapImplLock(ChaspMapImpl* self)
    {
        // Entering the critical section blocks until it is owned, so this always returns true.
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return true;
    }

    internal static unsafe void MapImplUnlock(ChaspMapImpl* self)
    {
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)self);
    }

    internal static unsafe ChaspMapEntry* MapEntryAt(ChaspMapImpl* self, uint index)
    {
        // +48 and +56 are the first and last pointers of the entry vector at +40.
        ChaspMapEntry* first = *(ChaspMapEntry**)((byte*)self + 48);
        // An index past the last slot names no entry.
        return index < (ulong)(*(ChaspMapEntry**)((byte*)self + 56) - first) ? first + index : null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapImplContainsHandle(ChaspMapImpl* self, ChaspHandle* handle)
    {
        // A handle is live only when its slot exists, its generation equals the slot's, and the
        // slot still holds a key. A cleared, stale or out-of-range handle fails one of these
        // tests.
        ChaspMapEntry* entry = MapEntryAt(self, *(uint*)handle);
        return entry != null && *(uint*)entry == *(uint*)((byte*)handle + 4) && *(long*)((byte*)entry + 8) != 0L;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapImplFindFeature(ChaspMapImpl* self, uint feature, ChaspHandle* handle)
    {
        uint index = 0u;
        uint free = 0u;
        uint count = (uint)(*(ChaspMapEntry**)((byte*)self + 56) - *(ChaspMapEntry**)((byte*)self + 48));
        // The scan starts past reserved slot 0. It stops at the first key with this feature and
        // remembers the first empty slot it passes.
        for (uint slot = 1u; slot < count && index == 0u; slot++)
        {
            ChaspImpl* key = *(ChaspImpl**)((byte*)MapEntryAt(self, slot) + 8);
            if (key == null)
            {
                free = free == 0u ? slot : free;
            }
            else if (*(uint*)((byte*)key + 4) == feature)
            {
                index = slot;
            }
        }
        if (index == 0u)
        {
            // No key has this feature yet: a new one takes the first free slot, or a new slot.
            ChaspImpl* key = (ChaspImpl*)@new(16ul);
            memset(key, 0, 16ul);
            *(uint*)((byte*)key + 4) = feature;
            if (free == 0u)
            {
                ChaspMapEntry entry;
                memset(&entry, 0, 16ul);
                EntryVectorPushBack((std.dw*)((byte*)self + 40), &entry);
                // The pushed entry sits at the old slot count. For example, with slots 0..2 the
                // new slot is 3.
                free = count;
            }
            *(ChaspImpl**)((byte*)MapEntryAt(self, free) + 8) = key;
            index = free;
        }
        // The entry is fetched again after a possible push, because a push can move the storage.
        // Each handle handed out adds one reference and takes the slot's current generation.
        ChaspMapEntry* found = MapEntryAt(self, index);
        *(int*)(*(byte**)((byte*)found + 8) + 12) += 1;
        *(uint*)handle = index;
        *(uint*)((byte*)handle + 4) = *(uint*)found;
        *(uint*)((byte*)handle + 8) = 0u;
        return true;
    }

    internal static unsafe uint MapImplGetIndex(ChaspMapImpl* self, ChaspImpl* pKey)
    {
        uint result = 0u;
        ChaspMapEntry* entry;
        // The loop stops at the first match, or when MapEntryAt returns null past the last slot. A
        // result of 0 means not found.
        for (uint slot = 1u; result == 0u && (entry = MapEntryAt(self, slot)) != null; slot++)
        {
            if (*(ChaspImpl**)((byte*)entry + 8) == pKey)
            {
                result = slot;
            }
        }
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapImplRemoveHandle(ChaspMapImpl* self, ChaspHandle* handle)
    {
        bool result = MapImplContainsHandle(self, handle);
        if (result)
        {
            ChaspImpl* key = *(ChaspImpl**)((byte*)MapEntryAt(self, *(uint*)handle) + 8);
            // The last holder of a key logs it out and frees it.
            if (--*(int*)((byte*)key + 12) == 0)
            {
                // Logout is only for a key whose flag at +8 is set, and only a successful Login
                // sets that flag.
                if (*((byte*)key + 8) != 0)
                {
                    hasp_logout(*(uint*)key);
                }
                MapRemoveKey(key);
                delete(key);
            }
        }
        // The handle is cleared even when it was already stale, so it never names a slot again.
        HandleClear(handle);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapImplRemoveKey(ChaspMapImpl* self, ChaspImpl* pKey)
    {
        uint index = MapImplGetIndex(self, pKey);
        if (index != 0u)
        {
            // A null key pointer marks the slot free for reuse by MapImplFindFeature.
            ChaspMapEntry* entry = MapEntryAt(self, index);
            *(long*)((byte*)entry + 8) = 0L;
            // A new generation makes the handles that still name this slot stale.
            *(uint*)entry += 1u;
        }
        return index != 0u;
    }

    internal static unsafe ChaspImpl* MapGetKey(ChaspHandle* handle)
    {
        ChaspImpl* result = null;
        if (MapContainsHandle(handle))
        {
            result = *(ChaspImpl**)((byte*)MapEntryAt(MapImplInstance(), *(uint*)handle) + 8);
        }
        return result;
    }

    internal static unsafe Chasp* HaspConstruct(Chasp* self, ChaspFeature* feature)
    {
        *(type_info**)self = chaspTypeInfo;
        HandleConstruct((ChaspHandle*)((byte*)self + 8));
        ChaspMap map;
        // Map access runs between MapConstruct and MapDestruct. The finally makes MapDestruct run
        // even if the lookup throws.
        MapConstruct(&map);
        try
        {
            MapFindFeature(FeatureGetFeature(feature), (ChaspHandle*)((byte*)self + 8));
        }
        finally
        {
            MapDestruct(&map);
        }
        return self;
    }

    internal static unsafe ChaspFile* FileConstruct(ChaspFile* self, uint fileId, Chasp* hasp)
    {
        *(type_info**)self = chaspFileTypeInfo;
        HandleConstruct((ChaspHandle*)((byte*)self + 8));
        // Sharing the Chasp's handle adds a reference to its key, so the file keeps that key
        // alive.
        BaseAssign((ChaspBase*)self, (ChaspBase*)hasp);
        FileSetFileId(self, fileId);
        return self;
    }

    internal static unsafe ChaspLegacy* LegacyConstruct(ChaspLegacy* self, Chasp* hasp)
    {
        *(type_info**)self = chaspLegacyTypeInfo;
        HandleConstruct((ChaspHandle*)((byte*)self + 8));
        LegacyAssign(self, hasp);
        return self;
    }

    internal static unsafe void BaseDestruct(ChaspBase* self)
    {
        ChaspMap map;
        MapConstruct(&map);
        try
        {
            MapRemoveHandle((ChaspHandle*)((byte*)self + 8));
        }
        finally
        {
            MapDestruct(&map);
        }
    }

    internal static unsafe ChaspBase* BaseAssign(ChaspBase* self, ChaspBase* other)
    {
        ChaspHandle* handle = (ChaspHandle*)((byte*)self + 8);
        ChaspMap map;
        MapConstruct(&map);
        try
        {
            // Assigning an equal handle changes nothing. Otherwise the old handle is released
            // before the new one is copied, so the old key can be freed first.
            if (HandleNotEquals(handle, (ChaspHandle*)((byte*)other + 8)))
            {
                MapRemoveHandle(handle);
                *(long*)handle = *(long*)((byte*)other + 8);
                *(int*)((byte*)handle + 8) = *(int*)((byte*)other + 16);
                // A stale copied handle finds no key and adds no reference.
                ChaspImpl* key = MapGetKey(handle);
                if (key != null)
                {
                    *(int*)((byte*)key + 12) += 1;
                }
            }
        }
        finally
        {
            MapDestruct(&map);
        }
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool BaseNotEquals(ChaspBase* self, ChaspBase* other)
    {
        return HandleNotEquals((ChaspHandle*)((byte*)self + 8), (ChaspHandle*)((byte*)other + 8));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HaspAllowsLegacy(Chasp* self)
    {
        bool result;
        ChaspMap map;
        MapConstruct(&map);
        try
        {
            ChaspImpl* key = MapGetKey((ChaspHandle*)((byte*)self + 8));
            // Legacy calls need a feature in the programmatic-number form.
            result = key != null && FeatureIsProgNum((ChaspFeature*)((byte*)key + 4));
        }
        finally
        {
            MapDestruct(&map);
        }
        return result;
    }

    internal static unsafe uint FileGetFileId(ChaspFile* self)
    {
        return *(uint*)((byte*)self + 24);
    }

    internal static unsafe void FileSetFileId(ChaspFile* self, uint fileId)
    {
        // Another file starts at its beginning.
        *(uint*)((byte*)self + 24) = fileId;
        *(uint*)((byte*)self + 28) = 0u;
    }

    internal static unsafe int Encrypt(Chasp* self, void* buffer, uint length)
    {
        return KeyCall((ChaspBase*)self, &hasp_encrypt, buffer, length);
    }

    internal static unsafe int Decrypt(Chasp* self, void* buffer, uint length)
    {
        return KeyCall((ChaspBase*)self, &hasp_decrypt, buffer, length);
    }

    internal static unsafe int LegacyEncrypt(ChaspLegacy* self, void* buffer, uint length)
    {
        return KeyCall((ChaspBase*)self, &hasp_legacy_encrypt, buffer, length);
    }

    internal static unsafe int LegacyDecrypt(ChaspLegacy* self, void* buffer, uint length)
    {
        return KeyCall((ChaspBase*)self, &hasp_legacy_decrypt, buffer, length);
    }

    internal static unsafe int FileRead(ChaspFile* self, byte* data, uint length)
    {
        return FileCall(self, &hasp_read, data, length);
    }

    internal static unsafe int FileWrite(ChaspFile* self, byte* data, uint length)
    {
        return FileCall(self, &hasp_write, data, length);
    }

    /// <summary>
    /// This is the shared path for the buffer calls. The call runs only for an existing, logged-in
    /// key; otherwise the status from KeyLoginHandle is returned as is.
    /// </summary>
    internal static unsafe int KeyCall(ChaspBase* self, delegate*<uint, void*, uint, int> call, void* buffer, uint length)
    {
        int status;
        ChaspMap map;
        MapConstruct(&map);
        try
        {
            uint login;
            status = KeyLoginHandle(self, &login);
            if (Succeeded(status))
            {
                status = call(login, buffer, length);
            }
        }
        finally
        {
            MapDestruct(&map);
        }
        return status;
    }

    internal static unsafe int FileCall(ChaspFile* self, delegate*<uint, uint, uint, uint, void*, int> call, byte* data, uint length)
    {
        int status;
        ChaspMap map;
        MapConstruct(&map);
        try
        {
            uint login;
            status = KeyLoginHandle((ChaspBase*)self, &login);
            if (Succeeded(status))
            {
                // The offset at +28 is passed unchanged; FileSetFileId resets it to 0.
                status = call(login, FileGetFileId(self), *(uint*)((byte*)self + 28), length, data);
            }
        }
        finally
        {
            MapDestruct(&map);
        }
        return status;
    }

    /// <summary>
    /// The status is NoKeyObject for a stale handle and NotLoggedIn before a successful Login.
    /// *login is written only on Success.
    /// </summary>
    internal static unsafe int KeyLoginHandle(ChaspBase* self, uint* login)
    {
        int status;
        ChaspImpl* key = MapGetKey((ChaspHandle*)((byte*)self + 8));
        if (key == null)
        {
            status = (int)HaspStatus.NoKeyObject;
        }
        else if (*((byte*)key + 8) == 0)
        {
            status = (int)HaspStatus.NotLoggedIn;
        }
        else
        {
            *login = *(uint*)key;
            status = (int)HaspStatus.Success;
        }
        return status;
    }

    internal static unsafe int Login(Chasp* self, void* vendorCode, sbyte* scope)
    {
        int status;
        ChaspMap map;
        MapConstruct(&map);
        try
        {
            ChaspImpl* key = MapGetKey((ChaspHandle*)((byte*)self + 8));
            if (key == null)
            {
                status = (int)HaspStatus.NoKeyObject;
            }
            else if (*((byte*)key + 8) != 0)
            {
                status = (int)HaspStatus.AlreadyLoggedIn;
            }
            else
            {
                uint login;
                uint feature = *(uint*)((byte*)key + 4);
                // A null scope uses plain hasp_login. The key is marked logged in only on success,
                // so a failed login can be tried again.
                status = scope == null ? hasp_login(feature, vendorCode, &login) : hasp_login_scope(feature, scope, vendorCode, &login);
                if (Succeeded(status))
                {
                    *(uint*)key = login;
                    *((byte*)key + 8) = 1;
                }
            }
        }
        finally
        {
            MapDestruct(&map);
        }
        return status;
    }

    internal static unsafe int GetInfo(sbyte* pszQuery, sbyte* pszFormat, void* vendorCode, std.v* info)
    {
        ChaspInfo text;
        InfoConstruct(&text);
        // The output is emptied first, so on failure the caller gets an empty string and not
        // earlier contents.
        StringResize(info, 0ul);
        return InfoCopy(GetInfoNative(pszQuery, pszFormat, vendorCode, &text), &text, info);
    }

    internal static unsafe int Detach(sbyte* pszAction, sbyte* pszScope, void* vendorCode, sbyte* pszRecipient, std.v* v2c)
    {
        ChaspInfo text;
        InfoConstruct(&text);
        StringResize(v2c, 0ul);
        return InfoCopy(DetachNative(pszAction, pszScope, vendorCode, pszRecipient, &text), &text, v2c);
    }

    internal static unsafe int Update(sbyte* pszUpdate, std.v* acknowledge)
    {
        ChaspInfo text;
        InfoConstruct(&text);
        StringResize(acknowledge, 0ul);
        return InfoCopy(UpdateNative(pszUpdate, &text), &text, acknowledge);
    }

    internal static unsafe int InfoCopy(int status, ChaspInfo* text, std.v* output)
    {
        // The runtime's text reaches the string only on success, and is released either way.
        if (Succeeded(status))
        {
            StringAssign(output, InfoGetString(text));
        }
        InfoDestruct(text);
        return status;
    }

    internal static unsafe int UpdateNative(sbyte* pszUpdate, ChaspInfo* acknowledge)
    {
        int status;
        if (pszUpdate != null)
        {
            // The acknowledge text is cleared before the call, so it holds only what hasp_update
            // returns.
            InfoClear(acknowledge);
            status = hasp_update(pszUpdate, (sbyte**)acknowledge);
        }
        else
        {
            status = (int)HaspStatus.InvalidParameter;
        }
        return status;
    }

    internal static unsafe int GetVersionNative(void* vendorCode, ChaspVersion* version)
    {
        int status = hasp_get_version((uint*)version, (uint*)((byte*)version + 4), (uint*)((byte*)version + 8), (uint*)((byte*)version + 12), vendorCode);
        if (!Succeeded(status))
        {
            // The fields are major +0, minor +4, server +8 and build +12. On failure all four read
            // 0, never partial values.
            memset(version, 0, 16ul);
        }
        return status;
    }

    internal static unsafe uint VersionMinor(ChaspVersion* self)
    {
        return *(uint*)((byte*)self + 4);
    }

    internal static unsafe uint VersionServer(ChaspVersion* self)
    {
        return *(uint*)((byte*)self + 8);
    }

    internal static unsafe uint VersionBuild(ChaspVersion* self)
    {
        return *(uint*)((byte*)self + 12);
    }
}
