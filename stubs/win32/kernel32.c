/* Stand-in for kernel32: INI files (GetPrivateProfileString, WritePrivateProfileString) and
   libraries (LoadLibrary, LoadLibraryA, FreeLibrary, GetProcAddress) on dlopen. Section and key
   names compare without regard to case, as on Windows. Win32.cs passes the int 0 for a NULL
   section, key or value, so only the low 32 bits of such an argument are known to be 0. */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define IS_NULL(p) ((uint32_t)(uintptr_t)(p) == 0)

static char *trim(char *s)
{
	char *end;
	while (isspace((unsigned char)*s)) s++;
	end = s + strlen(s);
	while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
	return s;
}

/* Returns the name of a [section] line, or NULL with *key and *value set for a key=value line
   (*key NULL for any other line). Changes the line in place. */
static char *parse(char *line, char **key, char **value)
{
	char *s = trim(line), *mark;
	*key = *value = NULL;
	if (*s == '[' && (mark = strchr(s, ']'))) {
		*mark = 0;
		return trim(s + 1);
	}
	if (*s != ';' && (mark = strchr(s, '='))) {
		*mark = 0;
		*key = trim(s);
		*value = trim(mark + 1);
	}
	return NULL;
}

/* Adds a name ended by '\0' to a list of size bytes; a list that is cut ends in two '\0' at
   size - 2 and is then left alone. */
static int add_name(char *buf, int size, int n, const char *name, int *cut)
{
	int len = strlen(name);
	if (*cut) return n;
	if (n + len + 1 > size - 1) {
		*cut = 1;
		if (size < 2) return 0;
		memcpy(buf + n, name, size - 2 - n > 0 ? size - 2 - n : 0);
		buf[size - 2] = buf[size - 1] = 0;
		return size - 2;
	}
	memcpy(buf + n, name, len + 1);
	return n + len + 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, int size, const char *file)
{
	FILE *f = fopen(file, "r");
	char *line = NULL, *name, *k, *v;
	const char *value = def ? def : "";
	size_t cap = 0;
	int n = 0, cut = 0, here = 0, len;

	if (size <= 0) return 0;
	while (f && getline(&line, &cap, f) > 0) {
		if ((name = parse(line, &k, &v))) {
			here = !IS_NULL(section) && !strcasecmp(name, section);
			if (IS_NULL(section)) n = add_name(buf, size, n, name, &cut);
		}
		else if (here && k && IS_NULL(key)) n = add_name(buf, size, n, k, &cut);
		else if (here && k && !strcasecmp(k, key)) {
			value = v;
			break;
		}
	}
	if (f) fclose(f);
	if (IS_NULL(section) || IS_NULL(key)) {
		if (!cut) buf[n] = 0;
		free(line);
		return n;
	}
	len = strlen(value);
	if (len > size - 1) len = size - 1;
	memcpy(buf, value, len);
	buf[len] = 0;
	free(line);
	return len;
}

/* Writes key=value into [section], creating the file and the section where needed; a NULL value
   removes the key and a NULL key the whole section. */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
	FILE *in = fopen(file, "r"), *out;
	char *text = NULL, *line = NULL, *copy, *name, *k, *v;
	size_t size = 0, cap = 0;
	int here = 0, done = IS_NULL(key) || IS_NULL(value);

	out = open_memstream(&text, &size);
	while (in && getline(&line, &cap, in) > 0) {
		copy = strdup(line);
		if ((name = parse(copy, &k, &v))) {
			if (here && !done) {
				fprintf(out, "%s=%s\n", key, value);
				done = 1;
			}
			here = !strcasecmp(name, section);
		}
		if (here && (IS_NULL(key) || (k && !strcasecmp(k, key)))) {
			if (!done) fprintf(out, "%s=%s\n", key, value);
			done = 1;
		}
		else {
			fputs(line, out);
			if (line[strlen(line) - 1] != '\n') fputc('\n', out);
		}
		free(copy);
	}
	if (!done) {
		if (!here) fprintf(out, "[%s]\n", section);
		fprintf(out, "%s=%s\n", key, value);
	}
	fclose(out);
	free(line);
	if (in) fclose(in);
	out = fopen(file, "w");
	if (out) {
		fwrite(text, 1, size, out);
		fclose(out);
	}
	free(text);
	return out != NULL;
}

void *LoadLibrary(const char *name) { return dlopen(name, RTLD_NOW); }
void *LoadLibraryA(const char *name) { return dlopen(name, RTLD_NOW); }
int FreeLibrary(void *library) { return dlclose(library) == 0; }
void *GetProcAddress(void *library, const char *name) { return dlsym(library, name); }
