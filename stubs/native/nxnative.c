/*
 * Stand-in for the host's native runtime that Module1's DllImport lines name (libnxnative.so,
 * also reached as KERNEL32.dll through NxCloudStorage.dll.config). Only the entries that run:
 * a heap below 2 GiB, so that 4-byte slots hold its addresses; CStrings of UTF-16 characters
 * behind a 16-byte header (manager, length, allocated length, reference count); the screen DPI
 * from the setting NXSTUB_DPI; pointer encoding; _cexit; the ATL module block; and the functions
 * that raise a managed exception for an HRESULT.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/random.h>

#define E_OUTOFMEMORY ((int32_t)0x8007000E)
#define E_INVALIDARG ((int32_t)0x80070057)
#define ARENA_SIZE ((size_t)256 << 20)

typedef uint16_t wchar;
typedef struct { int32_t manager, length, allocated, references; } string_data;

/* Raises System.Runtime.InteropServices.Marshal.GetExceptionForHR(hr) in the calling managed code. */
static void raise_hr(int32_t hr)
{
	void *(*get_corlib)(void) = dlsym(RTLD_DEFAULT, "mono_get_corlib");
	void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
	void *(*method_from_name)(void *, const char *, int) = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
	void *(*runtime_invoke)(void *, void *, void **, void **) = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
	void (*raise_exception)(void *) = dlsym(RTLD_DEFAULT, "mono_raise_exception");
	void *marshal = class_from_name(get_corlib(), "System.Runtime.InteropServices", "Marshal");
	void *args[1] = { &hr };
	raise_exception(runtime_invoke(method_from_name(marshal, "GetExceptionForHR", 1), NULL, args, NULL));
}

void AfxThrowMemoryException(void) { raise_hr(E_OUTOFMEMORY); }
void AfxThrowOleException(int32_t hr) { raise_hr(hr); }
void _com_issue_error(int32_t hr) { raise_hr(hr); }

/* The heap: first fit over freed blocks, else the next free bytes of one arena below 2 GiB. */
typedef struct block { size_t size; struct block *next; } block;
static pthread_mutex_t heap_lock = PTHREAD_MUTEX_INITIALIZER;
static char *arena_next, *arena_end;
static block *free_blocks;

void *new(uint32_t size)
{
	size_t needed = (sizeof(block) + size + 15) & ~(size_t)15;
	block *found = NULL;
	pthread_mutex_lock(&heap_lock);
	for (block **link = &free_blocks; *link; link = &(*link)->next) {
		if ((*link)->size >= needed) {
			found = *link;
			*link = found->next;
			break;
		}
	}
	for (uintptr_t hint = 0x10000000; !arena_next && hint + ARENA_SIZE <= 0x80000000u; hint += ARENA_SIZE) {
		void *arena = mmap((void *)hint, ARENA_SIZE, PROT_READ | PROT_WRITE,
			MAP_PRIVATE | MAP_ANONYMOUS | MAP_NORESERVE | MAP_FIXED_NOREPLACE, -1, 0);
		if (arena != MAP_FAILED) {
			arena_next = arena;
			arena_end = arena_next + ARENA_SIZE;
		}
	}
	if (!found && arena_next && (size_t)(arena_end - arena_next) >= needed) {
		found = (block *)arena_next;
		found->size = needed;
		arena_next += needed;
	}
	pthread_mutex_unlock(&heap_lock);
	if (!found)
		raise_hr(E_OUTOFMEMORY);
	return (char *)found + 16;
}

void delete(void *p)
{
	if (!p)
		return;
	block *freed = (block *)((char *)p - 16);
	pthread_mutex_lock(&heap_lock);
	freed->next = free_blocks;
	free_blocks = freed;
	pthread_mutex_unlock(&heap_lock);
}

/* CStrings: the slot holds the 32-bit address of the first character. */
static wchar *text_of(uint32_t *s) { return (wchar *)(uintptr_t)*s; }
static string_data *data_of(wchar *text) { return (string_data *)text - 1; }

static wchar *allocate_text(int32_t allocated)
{
	string_data *data = new(sizeof(string_data) + ((uint32_t)allocated + 1) * sizeof(wchar));
	*data = (string_data){ 0, 0, allocated, 1 };
	wchar *text = (wchar *)(data + 1);
	text[0] = 0;
	return text;
}

static void release_text(wchar *text)
{
	if (__atomic_sub_fetch(&data_of(text)->references, 1, __ATOMIC_ACQ_REL) == 0)
		delete(data_of(text));
}

static void set_length(wchar *text, int32_t length)
{
	data_of(text)->length = length;
	text[length] = 0;
}

/* Gives the string an unshared buffer of at least length characters, keeping its text. */
static wchar *prepare_write(uint32_t *s, int32_t length)
{
	wchar *text = text_of(s);
	string_data *data = data_of(text);
	if (data->references > 1 || data->allocated < length) {
		if (length < data->length)
			length = data->length;
		wchar *copy = allocate_text(length);
		memcpy(copy, text, ((size_t)data->length + 1) * sizeof(wchar));
		set_length(copy, data->length);
		release_text(text);
		*s = (uint32_t)(uintptr_t)copy;
		text = copy;
	}
	return text;
}

uint32_t *StringConstruct(uint32_t *s)
{
	*s = (uint32_t)(uintptr_t)allocate_text(0);
	return s;
}

void StringDestruct(uint32_t *s) { release_text(text_of(s)); }

uint32_t *StringAssign(uint32_t *s, const wchar *source)
{
	int32_t length = 0;
	while (source[length])
		length++;
	wchar *text = text_of(s);
	if (data_of(text)->references > 1 || data_of(text)->allocated < length) {
		wchar *copy = allocate_text(length);
		memcpy(copy, source, (size_t)length * sizeof(wchar));
		release_text(text);
		*s = (uint32_t)(uintptr_t)copy;
		text = copy;
	} else {
		memmove(text, source, (size_t)length * sizeof(wchar));
	}
	set_length(text, length);
	return s;
}

uint32_t *StringAssignString(uint32_t *s, uint32_t *source)
{
	wchar *text = text_of(source);
	if (text != text_of(s)) {
		__atomic_add_fetch(&data_of(text)->references, 1, __ATOMIC_ACQ_REL);
		release_text(text_of(s));
		*s = (uint32_t)(uintptr_t)text;
	}
	return s;
}

void SimpleStringEmpty(uint32_t *s) { set_length(prepare_write(s, 0), 0); }
int32_t SimpleStringGetLength(uint32_t *s) { return data_of(text_of(s))->length; }
const wchar *SimpleStringGetString(uint32_t *s) { return text_of(s); }
void SimpleStringPreallocate(uint32_t *s, int32_t length) { prepare_write(s, length); }
wchar *SimpleStringGetBufferOfLength(uint32_t *s, int32_t length) { return prepare_write(s, length); }

void SimpleStringReleaseBuffer(uint32_t *s, int32_t length)
{
	wchar *text = text_of(s);
	if (length == -1)
		for (length = 0; length < data_of(text)->allocated && text[length]; length++)
			;
	set_length(text, length);
}

wchar SimpleStringGetAt(uint32_t *s, int32_t index)
{
	wchar *text = text_of(s);
	if (index < 0 || index > data_of(text)->length)
		raise_hr(E_INVALIDARG);
	return text[index];
}

/* The screen: GetDC hands out the one screen device context, whose DPI NXSTUB_DPI gives. */
static int screen_dc;

void *GetDC(void *window) { (void)window; return &screen_dc; }
int32_t ReleaseDC(void *window, void *dc) { (void)window; return dc == &screen_dc; }

int32_t GetDeviceCaps(void *dc, int32_t index)
{
	const char *dpi = getenv("NXSTUB_DPI");
	if (dc != &screen_dc || index != 88)
		return 0;
	return dpi ? atoi(dpi) : 96;
}

/* Pointer encoding with a secret drawn once per process. */
static uintptr_t pointer_secret;

__attribute__((constructor)) static void draw_pointer_secret(void)
{
	while (getrandom(&pointer_secret, sizeof pointer_secret, 0) != sizeof pointer_secret || !pointer_secret)
		;
}

void *EncodePointer(void *p) { return (void *)((uintptr_t)p ^ pointer_secret); }
void *DecodePointer(void *p) { return (void *)((uintptr_t)p ^ pointer_secret); }

void _cexit(void) { fflush(NULL); }

/* The ATL module block: its size field (the 32-bit size, 40) is set while it is constructed. */
int32_t *AtlComModuleConstruct(int32_t *module)
{
	memset(module, 0, 40);
	module[0] = 40;
	return module;
}

void AtlComModuleDestruct(int32_t *module) { module[0] = 0; }
