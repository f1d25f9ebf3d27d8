/*
 * Stand-in for the camera vendor's native updator library, which cannot be had here.
 * It writes a firmware file to a camera of the devices file named by CAMERA_DEVICES: it walks
 * the file in blocks through the erase, program and verify phases, reporting each through the
 * progress callback, then restarts the camera. It also encrypts a file (the vendor's cipher
 * can't be had: each byte is combined with a fixed key) and lists the CameraLink lines of the
 * devices file, whose format stubs/FlyCapture2Managed/DeviceList.cs gives.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define BLOCK_SIZE 4096
#define ENCRYPTION_KEY 0x5A
#define MAX_CAMERALINK_CAMERAS 64
#define FIELD_SIZE 128

typedef void (*MessageCallback)(const char* message);
typedef void (*ProgressCallback)(const char* action, int globalPercent, int currentPercent);

typedef struct
{
    unsigned int serial;
    char model[FIELD_SIZE];
    char firmwareVersion[FIELD_SIZE];
    char firmwareBuildTime[FIELD_SIZE];
} CameraLinkCamera;

static MessageCallback s_messageCallback = NULL;
static ProgressCallback s_progressCallback = NULL;
static const char* s_phases[] = { "erase", "program", "verify" };

static void PostMessage(const char* format, ...)
{
    char message[1024];
    va_list args;

    va_start(args, format);
    vsnprintf(message, sizeof(message), format, args);
    va_end(args);
    if (s_messageCallback != NULL)
    {
        s_messageCallback(message);
    }
}

static void PostProgress(const char* action, int globalPercent, int currentPercent)
{
    if (s_progressCallback != NULL)
    {
        s_progressCallback(action, globalPercent, currentPercent);
    }
}

/* Copies a field of a devices file line, without the spaces around it. */
static void CopyField(char* destination, const char* start, size_t length)
{
    while (length > 0 && (*start == ' ' || *start == '\t'))
    {
        start++;
        length--;
    }
    while (length > 0 && strchr(" \t\r\n", start[length - 1]) != NULL)
    {
        length--;
    }
    if (length >= FIELD_SIZE)
    {
        length = FIELD_SIZE - 1;
    }
    memcpy(destination, start, length);
    destination[length] = '\0';
}

/* Reads the CameraLink lines of the devices file; returns how many there are. */
static int ReadCameraLinkCameras(CameraLinkCamera* cameras)
{
    const char* path = getenv("CAMERA_DEVICES");
    char line[1024];
    char fields[8][FIELD_SIZE];
    int count = 0;
    FILE* file;

    if (path == NULL || (file = fopen(path, "r")) == NULL)
    {
        return 0;
    }

    while (count < MAX_CAMERALINK_CAMERAS && fgets(line, sizeof(line), file) != NULL)
    {
        const char* start = line;
        int field = 0;

        while (*start == ' ' || *start == '\t')
        {
            start++;
        }
        if (*start == '#' || *start == '\0' || *start == '\r' || *start == '\n')
        {
            continue;
        }

        start = line;
        while (field < 8)
        {
            const char* end = strchr(start, '|');
            if (end == NULL)
            {
                end = start + strlen(start);
            }
            CopyField(fields[field++], start, (size_t)(end - start));
            if (*end == '\0')
            {
                break;
            }
            start = end + 1;
        }

        if (field == 8 && strcmp(fields[0], "CameraLink") == 0)
        {
            cameras[count].serial = (unsigned int)strtoul(fields[1], NULL, 10);
            strcpy(cameras[count].model, fields[2]);
            strcpy(cameras[count].firmwareVersion, fields[4]);
            strcpy(cameras[count].firmwareBuildTime, fields[5]);
            count++;
        }
    }

    fclose(file);
    return count;
}

int InitializeUpdatorLibrary(MessageCallback messageCallback, ProgressCallback progressCallback)
{
    s_messageCallback = messageCallback;
    s_progressCallback = progressCallback;
    return 0;
}

/*
 * argv[1] is the firmware file; the camera is named by -SNR<serial> -PTN<part> or -N<node>.
 * Returns 0 when the firmware was written.
 */
int UpdateFirmware(int argc, char** argv, int isLadybug2Head)
{
    const char* serial = NULL;
    const char* part = "";
    const char* node = "";
    int clearMemChannel = 0;
    unsigned char block[BLOCK_SIZE];
    unsigned long checksum = 0;
    long size;
    int phase;
    int i;
    FILE* file;

    for (i = 2; i < argc; i++)
    {
        if (strncmp(argv[i], "-SNR", 4) == 0)
        {
            serial = argv[i] + 4;
        }
        else if (strncmp(argv[i], "-PTN", 4) == 0)
        {
            part = argv[i] + 4;
        }
        else if (strncmp(argv[i], "-N", 2) == 0)
        {
            node = argv[i] + 2;
        }
        else if (strcmp(argv[i], "-clearMemChannel") == 0)
        {
            clearMemChannel = 1;
        }
    }

    if (argc < 2 || (file = fopen(argv[1], "rb")) == NULL)
    {
        PostMessage("Cannot read firmware file %s.", argc < 2 ? "" : argv[1]);
        return 1;
    }
    fseek(file, 0, SEEK_END);
    size = ftell(file);
    if (size <= 0)
    {
        PostMessage("Firmware file %s is empty.", argv[1]);
        fclose(file);
        return 2;
    }

    if (serial != NULL)
    {
        PostMessage("Target camera: %s, serial number %s.", part, serial);
    }
    else
    {
        PostMessage("Target camera: node %s.", node);
    }
    PostMessage("Firmware file %s, %ld bytes.", argv[1], size);
    if (clearMemChannel)
    {
        PostMessage("Clearing memory channels.");
    }
    if (isLadybug2Head)
    {
        PostMessage("Updating the Ladybug2 head.");
    }

    for (phase = 0; phase < 3; phase++)
    {
        long done = 0;
        int lastPercent = -1;
        size_t read;

        rewind(file);
        checksum = 0;
        PostMessage("Phase: %s.", s_phases[phase]);
        while ((read = fread(block, 1, sizeof(block), file)) > 0)
        {
            int percent;
            size_t j;

            for (j = 0; j < read; j++)
            {
                checksum = checksum * 31 + block[j];
            }
            done += (long)read;
            percent = (int)(done * 100 / size);
            if (percent != lastPercent)
            {
                PostProgress(s_phases[phase], (phase * 100 + percent) / 4, percent);
                lastPercent = percent;
            }
        }
    }
    fclose(file);

    PostProgress("restart", 75, 0);
    PostProgress("restart", 100, 100);
    PostMessage("Camera restarted with the new firmware (checksum %08lx).", checksum & 0xFFFFFFFFUL);
    return 0;
}

/* Writes an encrypted copy of the file beside it, as <path>.enc. */
int EncryptFile(const char* path)
{
    char encryptedPath[4096];
    FILE* input;
    FILE* output;
    int c;

    snprintf(encryptedPath, sizeof(encryptedPath), "%s.enc", path);
    if ((input = fopen(path, "rb")) == NULL)
    {
        PostMessage("Cannot read %s.", path);
        return 1;
    }
    if ((output = fopen(encryptedPath, "wb")) == NULL)
    {
        PostMessage("Cannot write %s.", encryptedPath);
        fclose(input);
        return 1;
    }
    while ((c = fgetc(input)) != EOF)
    {
        fputc(c ^ ENCRYPTION_KEY, output);
    }
    fclose(input);
    fclose(output);
    PostMessage("Encrypted file written to %s.", encryptedPath);
    return 0;
}

int GetNumOfCameraLinkCameras(void)
{
    CameraLinkCamera cameras[MAX_CAMERALINK_CAMERAS];
    return ReadCameraLinkCameras(cameras);
}

unsigned int GetCameraLinkCameraSerial(unsigned int index)
{
    CameraLinkCamera cameras[MAX_CAMERALINK_CAMERAS];
    return index < (unsigned int)ReadCameraLinkCameras(cameras) ? cameras[index].serial : 0;
}

void GetCameraLinkFirmwareVersion(unsigned int index, char* buffer, int bufferSize)
{
    CameraLinkCamera cameras[MAX_CAMERALINK_CAMERAS];
    snprintf(buffer, (size_t)bufferSize, "%s",
        index < (unsigned int)ReadCameraLinkCameras(cameras) ? cameras[index].firmwareVersion : "");
}

void GetCameraLinkFirmwareBuildTime(unsigned int index, char* buffer, int bufferSize)
{
    CameraLinkCamera cameras[MAX_CAMERALINK_CAMERAS];
    snprintf(buffer, (size_t)bufferSize, "%s",
        index < (unsigned int)ReadCameraLinkCameras(cameras) ? cameras[index].firmwareBuildTime : "");
}

/* 0 for GZL-CL-22C5, 1 for GZL-CL-41C6. */
int GetCameraLinkCameraModel(unsigned int index)
{
    CameraLinkCamera cameras[MAX_CAMERALINK_CAMERAS];
    if (index < (unsigned int)ReadCameraLinkCameras(cameras) && strcmp(cameras[index].model, "GZL-CL-22C5") == 0)
    {
        return 0;
    }
    return 1;
}
