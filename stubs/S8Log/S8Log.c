/* Stand-in for the native S8Log library (log4cpp categories with the S8 network appender): categories with priorities, and appenders that write each row a category sends to a file, s8log.txt beside the appender's certificate bundle (the game's data folder), instead of to the log server; the console appender prints it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define PRIORITY_INFO 600
#define PRIORITY_NOTSET 800
#define MAX_APPENDERS 4

typedef struct Appender {
	char *name;
	char *file; /* NULL: standard output */
	char *url;
} Appender;

typedef struct Category {
	char *name;
	int priority;
	int usesExtendedInfo;
	char schemaMd5[33];
	int numKeys;
	Appender *appenders[MAX_APPENDERS];
	int appenderCount;
	struct Category *next;
} Category;

typedef struct LogMessage {
	char *text;
} LogMessage;

static Category root = { "root", PRIORITY_INFO, 0, "", 0, { 0 }, 0, NULL };

static char *copy(const char *s)
{
	return strdup(s != NULL ? s : "");
}

static Category *find(const char *name)
{
	Category *cat;
	if (name == NULL || strcmp(name, "root") == 0) {
		return &root;
	}
	for (cat = root.next; cat != NULL; cat = cat->next) {
		if (strcmp(cat->name, name) == 0) {
			return cat;
		}
	}
	return NULL;
}

static void append(LogMessage *message, const char *value)
{
	size_t length = strlen(message->text);
	char *text = realloc(message->text, length + strlen(value) + 2);
	if (text == NULL) {
		return;
	}
	if (length > 0) {
		text[length++] = '|';
	}
	strcpy(text + length, value);
	message->text = text;
}

/* As log4cpp: a category of no priority of its own (NOTSET) takes the root's. */
static int chainedPriority(Category *cat)
{
	return cat->priority != PRIORITY_NOTSET ? cat->priority : root.priority;
}

/* An appender is known by its name on its category: adding one of the same name again replaces where it writes. */
static Appender *addAppender(Category *cat, const char *name, char *file)
{
	Appender *appender;
	int i;
	if (cat == NULL) {
		free(file);
		return NULL;
	}
	for (i = 0; i < cat->appenderCount; i++) {
		if (strcmp(cat->appenders[i]->name, name != NULL ? name : "") == 0) {
			free(cat->appenders[i]->file);
			cat->appenders[i]->file = file;
			return cat->appenders[i];
		}
	}
	if (cat->appenderCount == MAX_APPENDERS) {
		free(file);
		return NULL;
	}
	appender = calloc(1, sizeof(Appender));
	appender->name = copy(name);
	appender->file = file;
	cat->appenders[cat->appenderCount++] = appender;
	return appender;
}

static void writeRow(Appender *appender, Category *cat, LogMessage *message)
{
	FILE *out = appender->file != NULL ? fopen(appender->file, "a") : stdout;
	if (out == NULL) {
		return;
	}
	fprintf(out, "%s|%s\n", cat->name, message->text);
	if (out != stdout) {
		fclose(out);
	} else {
		fflush(out);
	}
}

Category *GetCategoryInstance(const char *name)
{
	Category *cat = find(name);
	if (cat == NULL) {
		cat = calloc(1, sizeof(Category));
		cat->name = copy(name);
		cat->priority = PRIORITY_NOTSET;
		cat->next = root.next;
		root.next = cat;
	}
	return cat;
}

Category *GetExistingCategory(const char *name)
{
	return find(name);
}

Category *GetRootCategory(void)
{
	return &root;
}

void SetCategoryPriority(Category *cat, int priority)
{
	if (cat != NULL) {
		cat->priority = priority;
	}
}

void SetNonRootCategoryPriorities(int priority)
{
	Category *cat;
	for (cat = root.next; cat != NULL; cat = cat->next) {
		cat->priority = priority;
	}
}

void SetCategoryUsesExtendedInfo(Category *cat, int usesExtendedInfo)
{
	if (cat != NULL) {
		cat->usesExtendedInfo = usesExtendedInfo;
	}
}

int GetCategoryUsesExtendedInfo(Category *cat)
{
	return cat != NULL && cat->usesExtendedInfo;
}

/* The network appender: its rows go to s8log.txt in the folder of the certificate bundle. */
Appender *AddNewS8AppenderWithS8LayoutToCategory(Category *cat, const char *name, const char *url, const char *caBundlePath)
{
	const char *folderEnd = caBundlePath != NULL ? strrchr(caBundlePath, '/') : NULL;
	size_t folderLength = folderEnd != NULL ? (size_t)(folderEnd - caBundlePath + 1) : 0;
	char *file = malloc(folderLength + sizeof("s8log.txt"));
	Appender *appender;
	memcpy(file, caBundlePath, folderLength);
	strcpy(file + folderLength, "s8log.txt");
	appender = addAppender(cat, name, file);
	if (appender != NULL) {
		free(appender->url);
		appender->url = copy(url);
	}
	return appender;
}

Appender *AddNewConsoleAppenderWithS8LayoutToCategory(Category *cat, const char *name)
{
	return addAppender(cat, name, NULL);
}

void SetNetworkAppenderUrl(Appender *appender, const char *url)
{
	if (appender != NULL) {
		free(appender->url);
		appender->url = copy(url);
	}
}

int IsCategoryInfoEnabled(Category *cat)
{
	return cat != NULL && chainedPriority(cat) >= PRIORITY_INFO;
}

void SetCategoryMetaData(Category *cat, const char *schemaMd5, int useExtendedInfo, int numKeys)
{
	if (cat == NULL) {
		return;
	}
	snprintf(cat->schemaMd5, sizeof(cat->schemaMd5), "%s", schemaMd5 != NULL ? schemaMd5 : "");
	cat->usesExtendedInfo = useExtendedInfo;
	cat->numKeys = numKeys;
}

void GetSchemaMd5(Category *cat, char *md5)
{
	strcpy(md5, cat != NULL ? cat->schemaMd5 : "");
}

LogMessage *GetLogMessageWithTrackIdAndSchemaMd5(const char *trackId, const char *schemaMd5)
{
	LogMessage *message = calloc(1, sizeof(LogMessage));
	message->text = copy("");
	append(message, trackId != NULL ? trackId : "");
	append(message, schemaMd5 != NULL ? schemaMd5 : "");
	return message;
}

void AddValueToLogMessage(LogMessage *message, const char *value)
{
	if (message != NULL) {
		append(message, value != NULL ? value : "");
	}
}

void SetMessageMd5(LogMessage *message, const char *messageMd5)
{
	if (message != NULL) {
		append(message, messageMd5 != NULL ? messageMd5 : "");
	}
}

LogMessage *DeleteLogMessage(LogMessage *message)
{
	if (message != NULL) {
		free(message->text);
		free(message);
	}
	return NULL;
}

/* As log4cpp, an enabled row goes to the category's appenders and, additively, to the root's. */
void SendInfo(Category *cat, LogMessage *message)
{
	int i;
	if (cat == NULL || message == NULL || !IsCategoryInfoEnabled(cat)) {
		return;
	}
	for (i = 0; i < cat->appenderCount; i++) {
		writeRow(cat->appenders[i], cat, message);
	}
	if (cat != &root) {
		for (i = 0; i < root.appenderCount; i++) {
			writeRow(root.appenders[i], cat, message);
		}
	}
}
