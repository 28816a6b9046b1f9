/* Stand-in for Windows' winmm.dll, the sound device: the waveOut entry points that NAudio's WaveOutEvent calls
   (NAudio.dll's [DllImport("winmm.dll")]). Built with gcc into libwinmm.so by Win32Native.csproj and reached through
   Mono's dllmap (NAudio.dll.config). A plain device: a written buffer is played at once (marked done, not queued) and
   its bytes are counted; closing the device prints what it played and at what volume (left channel). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef struct { uint16_t tag, channels; uint32_t rate, bytesPerSecond; uint16_t blockAlign, bits; } WAVEFORMAT;
typedef struct { void *data; uint32_t length, recorded; intptr_t user; uint32_t flags, loops; void *next; intptr_t reserved; } WAVEHDR;
typedef struct { WAVEFORMAT format; uint64_t played; uint32_t volume; int paused; } DEVICE;

enum { WHDR_DONE = 1, WHDR_PREPARED = 2, WHDR_INQUEUE = 0x10, MMSYSERR_INVALHANDLE = 5 };

uint32_t waveOutGetNumDevs(void) { return 1; }

uint32_t waveOutOpen(DEVICE **device, intptr_t id, const WAVEFORMAT *format, intptr_t callback, intptr_t instance, uint32_t flags)
{
    *device = calloc(1, sizeof(DEVICE));
    (*device)->format = *format;
    (*device)->volume = 0xFFFFFFFF;
    printf("[winmm] device opened: %u Hz, %u channels, %u bits\n", format->rate, format->channels, format->bits);
    fflush(stdout);
    return 0;
}

uint32_t waveOutPrepareHeader(DEVICE *device, WAVEHDR *header, uint32_t size) { header->flags |= WHDR_PREPARED; return 0; }
uint32_t waveOutUnprepareHeader(DEVICE *device, WAVEHDR *header, uint32_t size) { header->flags &= ~WHDR_PREPARED; return 0; }

uint32_t waveOutWrite(DEVICE *device, WAVEHDR *header, uint32_t size)
{
    if (!device) return MMSYSERR_INVALHANDLE;
    device->played += header->length;
    header->flags = (header->flags & ~WHDR_INQUEUE) | WHDR_DONE;
    return 0;
}

uint32_t waveOutPause(DEVICE *device) { device->paused = 1; return 0; }
uint32_t waveOutRestart(DEVICE *device) { device->paused = 0; return 0; }
uint32_t waveOutReset(DEVICE *device) { return 0; }
uint32_t waveOutSetVolume(DEVICE *device, uint32_t volume) { if (device) device->volume = volume; return 0; }
uint32_t waveOutGetVolume(DEVICE *device, uint32_t *volume) { *volume = device ? device->volume : 0xFFFFFFFF; return 0; }

uint32_t waveOutClose(DEVICE *device)
{
    if (!device) return MMSYSERR_INVALHANDLE;
    printf("[winmm] device closed: %llu bytes played at volume %.2f\n", (unsigned long long)device->played, (device->volume & 0xFFFF) / 65535.0);
    fflush(stdout);
    free(device);
    return 0;
}
