// Stand-in for the C/C++ runtime and Win32 calls the module makes: its std::string members,
// critical sections, _cexit, memmove_s and the RTTI helpers. Each hands on to libstdc++, pthreads
// or libc.
#include <cerrno>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <pthread.h>
#include <string>

static_assert(sizeof(std::string) == 32, "std.v is 32 bytes");

extern "C" {

std::string *StringConstruct(std::string *self)
{
    return new (self) std::string();
}

std::string *StringConstructFromText(std::string *self, const char *text)
{
    return new (self) std::string(text);
}

void StringDestruct(std::string *self)
{
    self->~basic_string();
}

const char *StringCStr(std::string *self)
{
    return self->c_str();
}

unsigned long StringLength(std::string *self)
{
    return self->length();
}

void StringResize(std::string *self, unsigned long count)
{
    self->resize(count);
}

std::string *StringAssign(std::string *self, const char *text)
{
    return &self->assign(text);
}

// The 40 bytes of a critical section hold a pointer to a recursive mutex.
void InitializeCriticalSection(void *section)
{
    pthread_mutexattr_t attributes;
    pthread_mutexattr_init(&attributes);
    pthread_mutexattr_settype(&attributes, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_t *mutex = static_cast<pthread_mutex_t *>(std::malloc(sizeof(pthread_mutex_t)));
    pthread_mutex_init(mutex, &attributes);
    pthread_mutexattr_destroy(&attributes);
    *static_cast<pthread_mutex_t **>(section) = mutex;
}

void EnterCriticalSection(void *section)
{
    pthread_mutex_lock(*static_cast<pthread_mutex_t **>(section));
}

void LeaveCriticalSection(void *section)
{
    pthread_mutex_unlock(*static_cast<pthread_mutex_t **>(section));
}

void DeleteCriticalSection(void *section)
{
    pthread_mutex_t *mutex = *static_cast<pthread_mutex_t **>(section);
    pthread_mutex_destroy(mutex);
    std::free(mutex);
    *static_cast<pthread_mutex_t **>(section) = nullptr;
}

void _cexit(void)
{
    std::fflush(nullptr);
}

int memmove_s(void *destination, unsigned long destinationSize, const void *source, unsigned long count)
{
    if (count == 0)
    {
        return 0;
    }
    if (destination == nullptr || source == nullptr)
    {
        return EINVAL;
    }
    if (destinationSize < count)
    {
        return ERANGE;
    }
    std::memmove(destination, source, count);
    return 0;
}

// An object's first word is its type_info; a type_info holds its class name at +8.
void *__RTtypeid(void *instance)
{
    return *static_cast<void **>(instance);
}

bool TypeInfoEquals(const void *self, const void *other)
{
    return std::strcmp(*reinterpret_cast<char *const *>(static_cast<const char *>(self) + 8),
                       *reinterpret_cast<char *const *>(static_cast<const char *>(other) + 8)) == 0;
}

}
