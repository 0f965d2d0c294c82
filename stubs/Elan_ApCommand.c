/*
 * Stand-in for the touch panel maker's Elan_ApCommand.dll (the touch panel itself, a device,
 * is not rebuilt). The panel's state is the text file Elan_ApCommand.txt in the working
 * directory: line 1 holds the firmware version's four bytes in hex, in buffer order
 * ("05 02 01 00"), line 2 the boot code's. No file or no such line: the call returns non-zero,
 * as a panel that doesn't answer.
 */
#include <stdio.h>

#define VER_BUF_SIZE 4

static int read_version(int line, unsigned char *version)
{
    FILE *file = fopen("Elan_ApCommand.txt", "r");
    char text[256];
    unsigned int bytes[VER_BUF_SIZE];
    int found = 0;
    int i;

    if (file == NULL)
    {
        return 1;
    }
    for (i = 0; i <= line; i++)
    {
        found = (fgets(text, sizeof(text), file) != NULL);
        if (!found)
        {
            break;
        }
    }
    fclose(file);
    if (!found || sscanf(text, "%x %x %x %x", &bytes[0], &bytes[1], &bytes[2], &bytes[3]) != VER_BUF_SIZE)
    {
        return 1;
    }
    for (i = 0; i < VER_BUF_SIZE; i++)
    {
        version[i] = (unsigned char)bytes[i];
    }
    return 0;
}

int Elan_Get_FWCurVersion(unsigned char *version)
{
    return read_version(0, version);
}

int Elan_Get_BootcodeVersion(unsigned char *version)
{
    return read_version(1, version);
}
