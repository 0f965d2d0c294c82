/*
 * Stand-in for USBCheck.dll, which asks Windows about the USB ports. isUsbEnable and
 * isSuperSpeedUsb return the first and the second number of the text file USBCheck.txt in the
 * working directory; no file (or no such number): 0.
 */
#include <stdio.h>

static int read_number(int index)
{
    FILE *file = fopen("USBCheck.txt", "r");
    int numbers[2] = { 0, 0 };

    if (file == NULL)
    {
        return 0;
    }
    if (fscanf(file, "%d", &numbers[0]) == 1)
    {
        fscanf(file, "%d", &numbers[1]);
    }
    fclose(file);
    return numbers[index];
}

int isUsbEnable(void)
{
    return read_number(0);
}

int isSuperSpeedUsb(void)
{
    return read_number(1);
}
