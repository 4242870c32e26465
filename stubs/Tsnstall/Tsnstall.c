/*
 * Stand-in for Timberline's screen-file library Tsnstall.dll, which this machine lacks.
 * It exports the five functions tsScreenFile calls. An application's screen data is kept in
 * its screen file, <sPath>/<sAppAbbr>.scr or <sPath>/screen/<sAppAbbr>.scr, as four text lines:
 * country code, registration name, number of uses, activation code.
 * The TSD_Get* functions return -1 where there is no such file, 0 otherwise.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
	char sPath[4096];
	char sCountry[64];
	char sRegName[32];
	char sUses[64];
	char sCode[64];
} SCREEN_DATA;

static void ReadLine(FILE *pFile, char *sLine, int iSize)
{
	sLine[0] = '\0';
	if (fgets(sLine, iSize, pFile) != NULL)
		sLine[strcspn(sLine, "\r\n")] = '\0';
}

static int ReadScreenFile(const char *sAppAbbr, const char *sPath, SCREEN_DATA *pData)
{
	FILE *pFile;

	snprintf(pData->sPath, sizeof(pData->sPath), "%s/%s.scr", sPath, sAppAbbr);
	pFile = fopen(pData->sPath, "r");
	if (pFile == NULL)
	{
		snprintf(pData->sPath, sizeof(pData->sPath), "%s/screen/%s.scr", sPath, sAppAbbr);
		pFile = fopen(pData->sPath, "r");
	}
	if (pFile == NULL)
		return -1;

	ReadLine(pFile, pData->sCountry, sizeof(pData->sCountry));
	ReadLine(pFile, pData->sRegName, sizeof(pData->sRegName));
	ReadLine(pFile, pData->sUses, sizeof(pData->sUses));
	ReadLine(pFile, pData->sCode, sizeof(pData->sCode));
	fclose(pFile);
	return 0;
}

int TSD_GetCountryCode(const char *sAppAbbr, const char *sPath, intptr_t *ipReturnedCountryCode)
{
	SCREEN_DATA data;

	if (ReadScreenFile(sAppAbbr, sPath, &data) != 0)
		return -1;
	*ipReturnedCountryCode = atoi(data.sCountry);
	return 0;
}

int TSD_GetRegName(const char *sAppAbbr, const char *sPath, char *sbRegistrationName)
{
	SCREEN_DATA data;

	if (ReadScreenFile(sAppAbbr, sPath, &data) != 0)
		return -1;
	strcpy(sbRegistrationName, data.sRegName);
	return 0;
}

int TSD_GetNumUses(const char *sAppAbbr, const char *sPath, intptr_t *iNumUses)
{
	SCREEN_DATA data;

	if (ReadScreenFile(sAppAbbr, sPath, &data) != 0)
		return -1;
	*iNumUses = atoi(data.sUses);
	return 0;
}

int TSD_GetOldActivation(const char *sAppAbbr, const char *sPath, char *sbRegistrationName, intptr_t *ipNumUsers, intptr_t *ipActivationCode)
{
	SCREEN_DATA data;

	if (ReadScreenFile(sAppAbbr, sPath, &data) != 0)
		return -1;
	strcpy(sbRegistrationName, data.sRegName);
	*ipNumUsers = atoi(data.sUses);
	*ipActivationCode = atoi(data.sCode);
	return 0;
}

int TSD_SaveActivation(const char *sAppAbbr, const char *sPath, const char *sRegistrationName, int iNumUses, int iActivationCode, int iUpgrade)
{
	SCREEN_DATA data;
	FILE *pFile;

	(void)iUpgrade;
	if (ReadScreenFile(sAppAbbr, sPath, &data) != 0)
		return -1;
	pFile = fopen(data.sPath, "w");
	if (pFile == NULL)
		return -1;
	fprintf(pFile, "%s\n%.31s\n%d\n%d\n", data.sCountry, sRegistrationName, iNumUses, iActivationCode);
	fclose(pFile);
	return 0;
}
