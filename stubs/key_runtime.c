/* Stand-in for the protection-key runtime, a device and licence service that is not rebuilt here.
   It makes no key and refuses every login: a login answers 7 (no key found), a call on a handle
   answers 9 (unknown handle: none was ever issued), and the info, detach and update queries answer
   7 and leave their output null. Only the version query succeeds, with this stand-in's own numbers. */
#include <stdlib.h>

enum { KEY_NOT_FOUND = 7, UNKNOWN_HANDLE = 9 };

int hasp_login(unsigned int feature, const void *vendorCode, unsigned int *handle)
{
    return KEY_NOT_FOUND;
}

int hasp_login_scope(unsigned int feature, const char *scope, const void *vendorCode, unsigned int *handle)
{
    return KEY_NOT_FOUND;
}

int hasp_logout(unsigned int handle)
{
    return UNKNOWN_HANDLE;
}

int hasp_encrypt(unsigned int handle, void *buffer, unsigned int length)
{
    return UNKNOWN_HANDLE;
}

int hasp_decrypt(unsigned int handle, void *buffer, unsigned int length)
{
    return UNKNOWN_HANDLE;
}

int hasp_legacy_encrypt(unsigned int handle, void *buffer, unsigned int length)
{
    return UNKNOWN_HANDLE;
}

int hasp_legacy_decrypt(unsigned int handle, void *buffer, unsigned int length)
{
    return UNKNOWN_HANDLE;
}

int hasp_read(unsigned int handle, unsigned int fileId, unsigned int offset, unsigned int length, void *buffer)
{
    return UNKNOWN_HANDLE;
}

int hasp_write(unsigned int handle, unsigned int fileId, unsigned int offset, unsigned int length, const void *buffer)
{
    return UNKNOWN_HANDLE;
}

int hasp_get_info(const char *scope, const char *format, const void *vendorCode, char **info)
{
    return KEY_NOT_FOUND;
}

int hasp_detach(const char *action, const char *scope, const void *vendorCode, const char *recipient, char **v2c)
{
    return KEY_NOT_FOUND;
}

int hasp_update(const char *updateData, char **acknowledge)
{
    return KEY_NOT_FOUND;
}

int hasp_get_version(unsigned int *majorVersion, unsigned int *minorVersion, unsigned int *buildServer, unsigned int *buildNumber, const void *vendorCode)
{
    *majorVersion = 1;
    *minorVersion = 0;
    *buildServer = 0;
    *buildNumber = 1;
    return 0;
}

void hasp_free(char *info)
{
    free(info);
}
