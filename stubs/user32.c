/*
 * Stand-in for User32's GetWindowLong and SetWindowLong, which Mono does not offer off Windows
 * (it has no SetWindowLong at all). Built into libUser32.so beside the viewer's exe, where the
 * viewer's DllImport("User32") finds it. It keeps the value that SetWindowLong stores for each
 * window and index, and GetWindowLong gives it back (0 before the first store); it styles no window.
 */
#include <stdint.h>

#define MAX_WORDS 256

static struct { intptr_t window; int index; int value; } words[MAX_WORDS];
static int count;

static int find(intptr_t window, int index)
{
    for (int i = 0; i < count; i++)
        if (words[i].window == window && words[i].index == index)
            return i;
    return -1;
}

int GetWindowLong(intptr_t window, int index)
{
    int i = find(window, index);
    return i < 0 ? 0 : words[i].value;
}

/* Stores the value and returns the one it replaces, as User32 does. */
int SetWindowLong(intptr_t window, int index, int value)
{
    int i = find(window, index);
    int previous = 0;
    if (i < 0) {
        if (count == MAX_WORDS)
            return 0;
        i = count++;
        words[i].window = window;
        words[i].index = index;
    } else {
        previous = words[i].value;
    }
    words[i].value = value;
    return previous;
}
