/* Stands in for the Neurotec SDK's native libraries (NCore, NImages, NTemplates, NExtractors,
 * NMatchers, NDeviceManager): only the entry points the program's finger path reaches.
 * One stand-in fingerprint scanner, "Stand-in scanner (SN1)", present while STANDIN_FINGER_DIR is set:
 * while it captures, each 8-bit PGM (P5) file put in that folder is a finger laid on it.
 * Templates are the block orientation field of the image; matching compares two such fields. */
#include <dirent.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define N_OK 0
#define N_E_FAILED -1
#define N_E_ARGUMENT -2
#define N_E_INVALID_OPERATION -3

typedef struct NType { const struct NType *parent; void (*free)(void *); } NType;
typedef struct { const NType *type; } NObj;

static void free_plain(void *p) { free(p); }

/* ---- NCore ---- */
void NFree(void *p) { free(p); }

void NObjectFree(void *h)
{
	if (h && ((NObj *)h)->type->free) ((NObj *)h)->type->free(h);
}

int NObjectIsInstanceOf(void *h, const NType *type, int *value)
{
	const NType *t;
	if (!h || !value) return N_E_ARGUMENT;
	for (t = ((NObj *)h)->type; t && t != type; t = t->parent);
	*value = t != NULL;
	return N_OK;
}

/* ---- NImages: grayscale images ---- */
typedef struct { NObj o; uint32_t width, height; size_t stride; float horzRes, vertRes; uint8_t *pixels; } Image;

static void image_free(void *p) { free(((Image *)p)->pixels); free(p); }
static const NType imageType = { NULL, NULL };
static const NType grayscaleType = { &imageType, image_free };
static const NType monochromeType = { &imageType, image_free };
static const NType rgbType = { &imageType, image_free };

const NType *NImageTypeOf(void) { return &imageType; }
const NType *NGrayscaleImageTypeOf(void) { return &grayscaleType; }
const NType *NMonochromeImageTypeOf(void) { return &monochromeType; }
const NType *NRgbImageTypeOf(void) { return &rgbType; }

static Image *image_create(uint32_t width, uint32_t height)
{
	Image *img = calloc(1, sizeof(Image));
	img->o.type = &grayscaleType;
	img->width = width; img->height = height; img->stride = width;
	img->horzRes = img->vertRes = 500;
	img->pixels = malloc((size_t)width * height);
	return img;
}

int NImageGetPixelFormat(Image *h, uint32_t *value) { *value = 0x00301001; return N_OK; } /* Grayscale */
int NImageGetWidth(Image *h, uint32_t *value) { *value = h->width; return N_OK; }
int NImageGetHeight(Image *h, uint32_t *value) { *value = h->height; return N_OK; }
int NImageGetStride(Image *h, size_t *value) { *value = h->stride; return N_OK; }
int NImageGetHorzResolution(Image *h, float *value) { *value = h->horzRes; return N_OK; }
int NImageGetVertResolution(Image *h, float *value) { *value = h->vertRes; return N_OK; }
int NImageGetPixels(Image *h, uint8_t **value) { *value = h->pixels; return N_OK; }

int NImageClone(Image *h, Image **clone)
{
	Image *c = image_create(h->width, h->height);
	c->horzRes = h->horzRes; c->vertRes = h->vertRes;
	memcpy(c->pixels, h->pixels, (size_t)h->width * h->height);
	*clone = c;
	return N_OK;
}

int BmpGetDefaultDataSaveMode(Image *h, int *value) { *value = 3; return N_OK; } /* Indexed8bpp */

int BmpSaveImageToData(Image *h, int saveMode, uint8_t *pixels, size_t stride, int recording,
	uint8_t **palette, uint32_t *paletteLength, int *paletteHasAlpha)
{
	uint32_t y, i;
	if (saveMode != 3) return N_E_ARGUMENT;
	for (y = 0; y < h->height; y++)
		memcpy(pixels + stride * (recording ? h->height - 1 - y : y), h->pixels + h->stride * y, h->width);
	*palette = malloc(256 * 3);
	for (i = 0; i < 256 * 3; i++) (*palette)[i] = (uint8_t)(i / 3);
	*paletteLength = 256;
	*paletteHasAlpha = 0;
	return N_OK;
}

/* ---- NTemplates: NFRecord = block orientation field ---- */
#define BLOCK 16
typedef struct { NObj o; uint16_t width, height, horzRes, vertRes; uint8_t position, impression, bw, bh; int8_t *field; } Record;

static void record_free(void *p) { free(((Record *)p)->field); free(p); }
static const NType recordType = { NULL, record_free };
const NType *NFRecordTypeOf(void) { return &recordType; }

#define HEADER 16
static size_t record_size(const Record *r) { return HEADER + 2u * r->bw * r->bh; }

int NFRecordGetSize(Record *r, uint32_t flags, size_t *size) { *size = record_size(r); return N_OK; }

int NFRecordSaveToMemory(Record *r, uint8_t *buf, size_t bufSize, uint32_t flags, size_t *size)
{
	uint16_t head[6] = { r->width, r->height, r->horzRes, r->vertRes };
	if (!buf || bufSize < record_size(r)) return N_E_ARGUMENT;
	memcpy(buf, "NFR1", 4);
	memcpy(buf + 4, head, 8);
	buf[12] = r->position; buf[13] = r->impression; buf[14] = r->bw; buf[15] = r->bh;
	memcpy(buf + HEADER, r->field, 2u * r->bw * r->bh);
	*size = record_size(r);
	return N_OK;
}

static Record *record_parse(const uint8_t *buf, size_t size)
{
	Record *r;
	if (!buf || size < HEADER || memcmp(buf, "NFR1", 4) || size != HEADER + 2u * buf[14] * buf[15]) return NULL;
	r = calloc(1, sizeof(Record));
	r->o.type = &recordType;
	memcpy(&r->width, buf + 4, 8);
	r->position = buf[12]; r->impression = buf[13]; r->bw = buf[14]; r->bh = buf[15];
	r->field = malloc(2u * r->bw * r->bh + 1);
	memcpy(r->field, buf + HEADER, 2u * r->bw * r->bh);
	return r;
}

typedef struct { uint8_t majorVersion, minorVersion; uint32_t size; uint16_t headerSize; } RecordInfo;

int NFRecordCreateFromMemory(const uint8_t *buf, size_t size, uint32_t flags, RecordInfo *info, Record **hRecord)
{
	Record *r = record_parse(buf, size);
	if (!r) return N_E_ARGUMENT;
	if (info) { info->majorVersion = 1; info->minorVersion = 0; info->size = (uint32_t)size; info->headerSize = HEADER; }
	*hRecord = r;
	return N_OK;
}

/* ---- NExtractors ---- */
static const NType extractorType = { NULL, free_plain };
const NType *NFExtractorTypeOf(void) { return &extractorType; }

int NfeCreate(NObj **h)
{
	*h = calloc(1, sizeof(NObj));
	(*h)->type = &extractorType;
	return N_OK;
}

enum { TemplateCreated = 1, ObjectNotFound = 2 };

int NfeExtract(NObj *h, Image *img, int position, int impression, int *status, Record **hRecord)
{
	int bw = img->width / BLOCK, bh = img->height / BLOCK, bx, by, x, y, found = 0;
	Record *r;
	if (bw > 255) bw = 255;
	if (bh > 255) bh = 255;
	*hRecord = NULL;
	r = calloc(1, sizeof(Record));
	r->o.type = &recordType;
	r->width = img->width; r->height = img->height;
	r->horzRes = (uint16_t)img->horzRes; r->vertRes = (uint16_t)img->vertRes;
	r->position = position; r->impression = impression; r->bw = bw; r->bh = bh;
	r->field = calloc(2u * bw * bh + 1, 1);
	for (by = 0; by < bh; by++)
		for (bx = 0; bx < bw; bx++)
		{
			double gxx = 0, gyy = 0, gxy = 0, e;
			int8_t *v = r->field + 2 * (by * bw + bx);
			for (y = by * BLOCK + 1; y < (by + 1) * BLOCK - 1; y++)
				for (x = bx * BLOCK + 1; x < (bx + 1) * BLOCK - 1; x++)
				{
					const uint8_t *p = img->pixels + img->stride * y + x;
					double gx = p[1] - p[-1], gy = p[img->stride] - p[-(long)img->stride];
					gxx += gx * gx; gyy += gy * gy; gxy += gx * gy;
				}
			e = gxx + gyy;
			if (e / ((BLOCK - 2) * (BLOCK - 2)) < 25) continue; /* nothing on this block */
			v[0] = (int8_t)lrint(127 * (gxx - gyy) / e);
			v[1] = (int8_t)lrint(127 * 2 * gxy / e);
			found++;
		}
	if (found == 0 || found < bw * bh / 4)
	{
		record_free(r);
		*status = ObjectNotFound;
		return N_OK;
	}
	*status = TemplateCreated;
	*hRecord = r;
	return N_OK;
}

/* ---- NMatchers ---- */
typedef struct { NObj o; Record *probe; } Matcher;

static void matcher_free(void *p) { if (((Matcher *)p)->probe) record_free(((Matcher *)p)->probe); free(p); }
static const NType matcherType = { NULL, matcher_free };
const NType *NFMatcherTypeOf(void) { return &matcherType; }

int NfmCreateEx(uint8_t isPalm, Matcher **h)
{
	*h = calloc(1, sizeof(Matcher));
	(*h)->o.type = &matcherType;
	return N_OK;
}

/* Score: similarity of the two orientation fields in percent; below 80 they are different fingers (0). */
static int match(const Record *a, const Record *b)
{
	double ab = 0, aa = 0, bb = 0, sim;
	int i;
	if (a->bw != b->bw || a->bh != b->bh) return 0;
	for (i = 0; i < 2 * a->bw * a->bh; i++)
	{
		ab += a->field[i] * b->field[i]; aa += a->field[i] * a->field[i]; bb += b->field[i] * b->field[i];
	}
	sim = aa > 0 && bb > 0 ? ab / sqrt(aa * bb) : 0;
	return sim < 0.8 ? 0 : (int)lrint(100 * sim);
}

int NfmVerify(Matcher *h, const uint8_t *t1, size_t s1, const uint8_t *t2, size_t s2, void **ppMatchDetails, int *score)
{
	Record *a = record_parse(t1, s1), *b = record_parse(t2, s2);
	int result = a && b && !ppMatchDetails ? N_OK : N_E_ARGUMENT;
	if (result == N_OK) *score = match(a, b);
	if (a) record_free(a);
	if (b) record_free(b);
	return result;
}

int NfmIdentifyStart(Matcher *h, const uint8_t *t, size_t s, void **ppMatchDetails)
{
	Record *r = record_parse(t, s);
	if (!r || ppMatchDetails) { if (r) record_free(r); return N_E_ARGUMENT; }
	if (h->probe) record_free(h->probe);
	h->probe = r;
	return N_OK;
}

int NfmIdentifyNext(Matcher *h, const uint8_t *t, size_t s, void *pMatchDetails, int *score)
{
	Record *r;
	if (!h->probe) return N_E_INVALID_OPERATION;
	if (!(r = record_parse(t, s))) return N_E_ARGUMENT;
	*score = match(h->probe, r);
	record_free(r);
	return N_OK;
}

int NfmIdentifyEnd(Matcher *h)
{
	if (!h->probe) return N_E_INVALID_OPERATION;
	record_free(h->probe);
	h->probe = NULL;
	return N_OK;
}

/* ---- NDeviceManager: the stand-in scanner ---- */
typedef void (*ScannerCallback)(void *hScanner, void *param);
typedef void (*ImageScannedCallback)(void *hScanner, void *hImage, void *param);
typedef struct { ScannerCallback fn; void *param; } Cb;

static const NType scannerType = { NULL, NULL };
static struct
{
	NObj o;
	int initCount, capturing, generation;
	Cb added, removed, capturingChanged, placed, fingerRemoved;
	ImageScannedCallback scanned; void *scannedParam;
} scanner = { { &scannerType } };
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static const char scannerId[] = "Stand-in scanner (SN1)";

const NType *FPScannerTypeOf(void) { return &scannerType; }

int FPScannerManInitializeWithModules(const char *modules)
{
	pthread_mutex_lock(&lock);
	scanner.initCount++;
	pthread_mutex_unlock(&lock);
	return N_OK;
}

void FPScannerManUninitialize(void)
{
	pthread_mutex_lock(&lock);
	if (scanner.initCount > 0 && --scanner.initCount == 0) { scanner.capturing = 0; scanner.generation++; }
	pthread_mutex_unlock(&lock);
}

static int set_cb(Cb *cb, ScannerCallback fn, void *param)
{
	pthread_mutex_lock(&lock);
	cb->fn = fn; cb->param = param;
	pthread_mutex_unlock(&lock);
	return N_OK;
}

int FPScannerManSetScannerAddedCallbackEx(ScannerCallback fn, void *param) { return set_cb(&scanner.added, fn, param); }
int FPScannerManSetScannerRemovedCallbackEx(ScannerCallback fn, void *param) { return set_cb(&scanner.removed, fn, param); }

int FPScannerManGetScannerCount(int *value)
{
	*value = scanner.initCount > 0 && getenv("STANDIN_FINGER_DIR") ? 1 : 0;
	return N_OK;
}

int FPScannerManGetScanner(int index, void **value)
{
	int count;
	FPScannerManGetScannerCount(&count);
	if (index < 0 || index >= count) return N_E_ARGUMENT;
	*value = &scanner;
	return N_OK;
}

/* Called with value NULL it answers the length the string needs. */
int FPScannerGetId(void *h, char *value)
{
	if (value) memcpy(value, scannerId, sizeof scannerId);
	return sizeof scannerId;
}

int FPScannerSetIsCapturingChangedCallback(void *h, ScannerCallback fn, void *param) { return set_cb(&scanner.capturingChanged, fn, param); }
int FPScannerSetFingerPlacedCallback(void *h, ScannerCallback fn, void *param) { return set_cb(&scanner.placed, fn, param); }
int FPScannerSetFingerRemovedCallback(void *h, ScannerCallback fn, void *param) { return set_cb(&scanner.fingerRemoved, fn, param); }

int FPScannerSetImageScannedCallback(void *h, ImageScannedCallback fn, void *param)
{
	pthread_mutex_lock(&lock);
	scanner.scanned = fn; scanner.scannedParam = param;
	pthread_mutex_unlock(&lock);
	return N_OK;
}

static void fire(Cb *cb)
{
	Cb c;
	pthread_mutex_lock(&lock);
	c = *cb;
	pthread_mutex_unlock(&lock);
	if (c.fn) c.fn(&scanner, c.param);
}

static int pgm_token(FILE *f, unsigned *value)
{
	int c;
	while ((c = fgetc(f)) == '#' || c == ' ' || c == '\t' || c == '\r' || c == '\n')
		if (c == '#') while ((c = fgetc(f)) != '\n' && c != EOF);
	return c != EOF && ungetc(c, f) != EOF && fscanf(f, "%u", value) == 1;
}

static Image *pgm_read(const char *path)
{
	FILE *f = fopen(path, "rb");
	unsigned w, h, maxval;
	Image *img = NULL;
	if (!f) return NULL;
	if (fgetc(f) == 'P' && fgetc(f) == '5' && pgm_token(f, &w) && pgm_token(f, &h) && pgm_token(f, &maxval)
		&& maxval > 0 && maxval < 256 && w > 0 && h > 0 && w < 65536 && h < 65536 && fgetc(f) != EOF)
	{
		img = image_create(w, h);
		if (fread(img->pixels, 1, (size_t)w * h, f) != (size_t)w * h) { image_free(img); img = NULL; }
	}
	fclose(f);
	return img;
}

/* The oldest-named PGM file in the folder, or 0. */
static int next_finger(const char *dir, char *path, size_t size)
{
	DIR *d = opendir(dir);
	struct dirent *e;
	char best[256] = "";
	size_t n;
	if (!d) return 0;
	while ((e = readdir(d)))
	{
		n = strlen(e->d_name);
		if (n > 4 && n < sizeof best && !strcmp(e->d_name + n - 4, ".pgm") && (!best[0] || strcmp(e->d_name, best) < 0))
			strcpy(best, e->d_name);
	}
	closedir(d);
	return best[0] && snprintf(path, size, "%s/%s", dir, best) < (int)size;
}

static void *watch(void *arg)
{
	int generation = (int)(intptr_t)arg;
	char path[4096];
	for (;;)
	{
		const char *dir = getenv("STANDIN_FINGER_DIR");
		Image *img;
		ImageScannedCallback scanned;
		void *param;
		pthread_mutex_lock(&lock);
		if (!scanner.capturing || scanner.generation != generation) { pthread_mutex_unlock(&lock); return NULL; }
		scanned = scanner.scanned; param = scanner.scannedParam;
		pthread_mutex_unlock(&lock);
		if (dir && next_finger(dir, path, sizeof path) && (img = pgm_read(path)))
		{
			fire(&scanner.placed);
			if (scanned) scanned(&scanner, img, param);
			fire(&scanner.fingerRemoved);
			image_free(img);
			unlink(path);
			continue;
		}
		usleep(100000);
	}
}

int FPScannerStartCapturing(void *h)
{
	pthread_t thread;
	int generation;
	pthread_mutex_lock(&lock);
	if (scanner.capturing) { pthread_mutex_unlock(&lock); return N_OK; }
	scanner.capturing = 1;
	generation = ++scanner.generation;
	pthread_mutex_unlock(&lock);
	if (pthread_create(&thread, NULL, watch, (void *)(intptr_t)generation)) return N_E_FAILED;
	pthread_detach(thread);
	fire(&scanner.capturingChanged);
	return N_OK;
}

int FPScannerStopCapturing(void *h)
{
	pthread_mutex_lock(&lock);
	if (!scanner.capturing) { pthread_mutex_unlock(&lock); return N_OK; }
	scanner.capturing = 0;
	scanner.generation++;
	pthread_mutex_unlock(&lock);
	fire(&scanner.capturingChanged);
	return N_OK;
}
