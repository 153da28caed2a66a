/*
 * Stand-in for the native licence library EQFlexDll (a licence-server client), not the real one:
 * it stands for a licence server that refuses every request. Initialising, checking, checking out
 * and in, and every status query answer an error, and the last error message says that the
 * licence was refused. No key, setting or date changes that. Built into libEQFlexDll.so by
 * EQFlex/EQFlex.csproj.
 */
#include <stdio.h>

#define LICENCE_REFUSED 1
static const char refused[] = "Licence refused: the licence server stand-in grants no licence.";

static int refuse(void) { return LICENCE_REFUSED; }

int EQInit(const char *licPath) { return refuse(); }
int EQDone(void) { return 0; }
int EQCheck(const char *featureName, int count) { return refuse(); }
int EQCheckout(const char *featureName, int count) { return refuse(); }
int EQCheckin(const char *featureName) { return refuse(); }
int EQGetStatus(const char *featureName, int *issued, int *used, int *userCount) { return refuse(); }
int EQGetUser(int index, char *user, unsigned int size) { return refuse(); }
int EQGetFeature(int index, char *featureName, unsigned int size) { return refuse(); }
int EQGetLicenseServerDead(void) { return 0; }

int EQGetFeatureCount(int *featureCount)
{
    *featureCount = 0;
    return 0;
}

int EQGetLastErrorMsg(char *errorStr, unsigned int size)
{
    if (size > 0)
        snprintf(errorStr, size, "%s", refused);
    return LICENCE_REFUSED;
}

int EQGetVendorString(char *vendorString)
{
    sprintf(vendorString, "licence stand-in");
    return 0;
}
