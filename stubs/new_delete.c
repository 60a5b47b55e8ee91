/* Stand-in for the C++ runtime's global operator new and operator delete, which the module imports
   by their plain names "new" and "delete". Written in C, where those names are legal. */
#include <stdlib.h>

void *new(unsigned long size)
{
    /* Like operator new, a request for no bytes still gets a distinct block. */
    return malloc(size != 0 ? size : 1);
}

void delete(void *memory)
{
    free(memory);
}
