/* Stand-in for shlwapi.dll, the Windows shell library, where there is none: only
   PathRelativePathTo, with '/' as separator. The build makes it into libshlwapi.so. */
#include <string.h>

int PathRelativePathTo(char *dst, const char *from, unsigned attrFrom, const char *to, unsigned attrTo)
{
    size_t dir = strlen(from), same = 0, i;
    *dst = 0;
    if (from[0] != '/' || to[0] != '/')
        return 0;
    if (!(attrFrom & 0x10))
        dir = strrchr(from, '/') - from;
    for (i = 0; i < dir && from[i] == to[i]; i++)
        if (from[i] == '/')
            same = i;
    if (i == dir && to[i] == '/')
        same = dir;
    if (same == dir)
        strcpy(dst, ".");
    for (i = same; i < dir; i++)
        if (from[i] == '/')
            strcat(dst, "../");
    strcat(dst, to + same + (same < dir));
    return 1;
}
