/* Stand-in for the product's native outXLSX.dll (Windows): the workbook calls that DWXPTExport (073) imports
   from "outXLSX.dll" (LoadXLSXFile, GetStyleXFId, SetCellNumValue, SetCellStrValue, SetCellFormula,
   MergeCells, CloseXLSXArchive; Cdecl, UTF-16 strings, 64-bit handle and results). Built by gcc into
   liboutXLSX.so, which Mono loads for that DllImport. Each call is handed, through the embedding API of the
   Mono runtime that runs the caller, to the static method of the same name of outXLSX.XLSXArchives in
   ZalviRo.dll (stubs/outXLSX/XLSXArchives.cs), which writes the workbook with 100's .xlsx writer. */
#include <dlfcn.h>
#include <stdint.h>
#include <stddef.h>

typedef void *(*fn_domain_get)(void);
typedef void *(*fn_name_new)(const char *);
typedef void (*fn_name_free)(void *);
typedef void *(*fn_loaded)(void *);
typedef void *(*fn_image)(void *);
typedef void *(*fn_class)(void *, const char *, const char *);
typedef void *(*fn_method)(void *, const char *, int);
typedef void *(*fn_invoke)(void *, void *, void **, void **);
typedef void *(*fn_unbox)(void *);
typedef void *(*fn_string)(void *, const uint16_t *, int32_t);

#define MONO(name, type) type name = (type)dlsym(RTLD_DEFAULT, #name)

/* Calls XLSXArchives.<method> with the arguments as the runtime takes them; failure when it can't or it throws. */
static int64_t call(const char *method, int nargs, void **args, int64_t failure)
{
    MONO(mono_assembly_name_new, fn_name_new);
    MONO(mono_assembly_name_free, fn_name_free);
    MONO(mono_assembly_loaded, fn_loaded);
    MONO(mono_assembly_get_image, fn_image);
    MONO(mono_class_from_name, fn_class);
    MONO(mono_class_get_method_from_name, fn_method);
    MONO(mono_runtime_invoke, fn_invoke);
    MONO(mono_object_unbox, fn_unbox);
    if (!mono_assembly_name_new || !mono_assembly_loaded || !mono_runtime_invoke)
        return failure;
    void *name = mono_assembly_name_new("ZalviRo");
    void *assembly = mono_assembly_loaded(name);
    if (mono_assembly_name_free)
        mono_assembly_name_free(name);
    void *klass = assembly ? mono_class_from_name(mono_assembly_get_image(assembly), "outXLSX", "XLSXArchives") : NULL;
    void *m = klass ? mono_class_get_method_from_name(klass, method, nargs) : NULL;
    if (!m)
        return failure;
    void *exc = NULL;
    void *result = mono_runtime_invoke(m, NULL, args, &exc);
    if (exc || !result)
        return failure;
    return *(int64_t *)mono_object_unbox(result);
}

/* A managed string of the UTF-16 text (null stays null). */
static void *str(const uint16_t *s)
{
    MONO(mono_domain_get, fn_domain_get);
    MONO(mono_string_new_utf16, fn_string);
    int32_t n = 0;
    if (!s || !mono_domain_get || !mono_string_new_utf16)
        return NULL;
    while (s[n])
        n++;
    return mono_string_new_utf16(mono_domain_get(), s, n);
}

int64_t LoadXLSXFile(const uint16_t *filePath, const uint16_t *sheetName)
{
    void *args[] = { str(filePath), str(sheetName) };
    return call("LoadXLSXFile", 2, args, 0);
}

int64_t GetStyleXFId(int64_t h, const uint16_t *bg, const uint16_t *fg, const uint16_t *hAlign, const uint16_t *vAlign,
                     int32_t bold, const uint16_t *pattern, int32_t border)
{
    uint8_t b = bold != 0, bb = border != 0;
    void *args[] = { &h, str(bg), str(fg), str(hAlign), str(vAlign), &b, str(pattern), &bb };
    return call("GetStyleXFId", 8, args, -1);
}

int64_t SetCellNumValue(int64_t h, int32_t row, int32_t col, double value, const uint16_t *xf)
{
    void *args[] = { &h, &row, &col, &value, str(xf) };
    return call("SetCellNumValue", 5, args, 1);
}

int64_t SetCellStrValue(int64_t h, int32_t row, int32_t col, const uint16_t *value, const uint16_t *xf)
{
    void *args[] = { &h, &row, &col, str(value), str(xf) };
    return call("SetCellStrValue", 5, args, 1);
}

int64_t SetCellFormula(int64_t h, int32_t row, int32_t col, const uint16_t *formula, const uint16_t *xf)
{
    void *args[] = { &h, &row, &col, str(formula), str(xf) };
    return call("SetCellFormula", 5, args, 1);
}

int64_t MergeCells(int64_t h, int32_t fromRow, int32_t fromCol, int32_t toRow, int32_t toCol)
{
    void *args[] = { &h, &fromRow, &fromCol, &toRow, &toCol };
    return call("MergeCells", 5, args, 1);
}

int64_t CloseXLSXArchive(int64_t h)
{
    void *args[] = { &h };
    return call("CloseXLSXArchive", 1, args, 1);
}
