/* Stand-in for the game's native Epic plugin (EpicNativePlugin_x64), which ships with the built game: it creates the
 * Epic Online Services platform and hands its address to EosManager through GetPlatformInterface. Here the platform
 * is the one local platform of the Epic stand-in (stubs/Epic), so the handle only names it: the address of this
 * library's platform object, the same on every call. Built by stubs/Epic/Epic.csproj with gcc into
 * libEpicNativePlugin_x64.so beside the host's and the tests' assemblies. */

static struct { const char *name; } platform = { "local" };

void *GetPlatformInterface(void)
{
    return &platform;
}
