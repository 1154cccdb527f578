/*
 * Wraps a handle to a category in the native S8Log library and exposes its priority, extended-info
 * flag, schema hash, appenders and info sends as C# members. Every native call catches
 * DllNotFoundException. When the library is absent, getters return false or empty values, appender
 * adders return IntPtr.Zero, and setters do nothing. The factory methods return one shared
 * zero-handle instance whenever no native handle is available, so callers always get a non-null
 * Category.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Belsavel.S8Log {
  public class Category {
    [DllImport ("S8Log")]
    static extern IntPtr GetCategoryInstance(string category);

    [DllImport ("S8Log")]
    static extern IntPtr GetExistingCategory(string category);

    [DllImport ("S8Log")]
    static extern IntPtr GetRootCategory();

    [DllImport ("S8Log")]
    static extern void SetCategoryPriority(IntPtr cat, int priority);

    [DllImport ("S8Log")]
    static extern void SetCategoryUsesExtendedInfo(IntPtr cat, bool usesExtendedInfo);

    [DllImport ("S8Log")]
    static extern bool GetCategoryUsesExtendedInfo(IntPtr cat);

    /// <summary>
    /// Returns the new appender's handle, which the wrapper methods below pass straight back to
    /// their caller.
    /// </summary>
    [DllImport ("S8Log")]
    static extern IntPtr AddNewS8AppenderWithS8LayoutToCategory(IntPtr category,
                                                                string name,
                                                                string url,
                                                                string caBundlePath);

    [DllImport ("S8Log")]
    static extern IntPtr AddNewConsoleAppenderWithS8LayoutToCategory(IntPtr category,
                                                                     string name);

    [DllImport ("S8Log")]
    static extern bool IsCategoryInfoEnabled(IntPtr category);

    [DllImport ("S8Log")]
    static extern void SetCategoryMetaData(IntPtr cat,
                                           string schemaMd5,
                                           bool useExtendedInfo,
                                           int numKeys);
    /// <summary>
    /// The native side fills the caller's StringBuilder. If the library is missing, the builder
    /// stays empty and SchemaMd5 returns an empty string.
    /// </summary>
    [DllImport ("S8Log")]
    static extern void GetSchemaMd5(IntPtr cat, StringBuilder md5);

    [DllImport ("S8Log")]
    static extern void SendInfo(IntPtr cat, IntPtr logMessage);

    /// <summary>
    /// This is the native handle, which is IntPtr.Zero in the shared null category.
    /// </summary>
    private IntPtr _cppCategory;

    public Category(IntPtr cppCategory) {
      _cppCategory = cppCategory;
    }

    /// <summary>
    /// One fallback instance shared by every factory method, so callers never have to check for
    /// null.
    /// </summary>
    private static Category _sharedNullCategory = new Category(IntPtr.Zero);

    public bool IsInfoEnabled {
      get {
        bool isInfoEnabled;
        try {
          // Only a missing library is caught. When the library loads, calls made through the
          // shared null category still reach it with a zero handle.
          isInfoEnabled = IsCategoryInfoEnabled(_cppCategory);
        }
        catch(DllNotFoundException) {
          isInfoEnabled = false;
        }
        return isInfoEnabled;
      }
    }

    public bool UsesExtendedInfo {
      get {
        bool usesExtendedInfo;
        try {
          usesExtendedInfo = GetCategoryUsesExtendedInfo(_cppCategory);
        }
        catch (DllNotFoundException) {
          usesExtendedInfo = false;
        }
        return usesExtendedInfo;
      }

      set {
        try {
          SetCategoryUsesExtendedInfo(_cppCategory, value);
        }
        catch (DllNotFoundException) {
        }
      }
    }

    public string SchemaMd5 {
      get {
        StringBuilder md5 = new StringBuilder(33);
        try {
          GetSchemaMd5(_cppCategory, md5);
        }
        catch(DllNotFoundException) {
        }
        return md5.ToString();
      }
    }

    public PriorityLevel Priority {
      set {
        try {
          SetCategoryPriority(_cppCategory, (int)value);
        }
        catch (DllNotFoundException) {
        }

        return;
      }
    }

    // Factory methods
    public static Category GetInstanceWithName(string category) {
      try {
        IntPtr cppCategory = GetCategoryInstance(category);
        // A zero handle from the library maps to the shared null category rather than to a new
        // wrapper around zero.
        if (cppCategory == IntPtr.Zero)
          return _sharedNullCategory;

        return new Category(cppCategory);
      }
      catch (DllNotFoundException) {
        return _sharedNullCategory;
      }
    }

    /// <summary>
    /// Differs from GetInstanceWithName only in the native entry point it calls. The fallback rules
    /// are the same, as they are for GetRoot.
    /// </summary>
    public static Category GetExisting(string category) {
      try {
        IntPtr cppCategory = GetExistingCategory(category);
        if (cppCategory == IntPtr.Zero)
          return _sharedNullCategory;

        return new Category(cppCategory);
      }
      catch(DllNotFoundException) {
        return _sharedNullCategory;
      }
    }

    public static Category GetRoot() {
      try {
        IntPtr cppCategory = GetRootCategory();
        if (cppCategory == IntPtr.Zero)
          return _sharedNullCategory;

        return new Category(cppCategory);
      }
      catch (DllNotFoundException) {
        return _sharedNullCategory;
      }
    }

    // Appenders
    public IntPtr AddNewS8AppenderWithS8Layout(string name, string url, string caBundlePath) {
      // A return of IntPtr.Zero means the library is missing and no appender was added.
      IntPtr appender;
      try {
        appender = AddNewS8AppenderWithS8LayoutToCategory(_cppCategory,
                                                          name,
                                                          url,
                                                          caBundlePath);
      }
      catch (DllNotFoundException) {
        appender = IntPtr.Zero;
      }
      return appender;
    }

    public IntPtr AddNewConsoleAppenderWithS8Layout(string name) {
      IntPtr appender;
      try {
        appender = AddNewConsoleAppenderWithS8LayoutToCategory(_cppCategory,
                                                               name);
      }
      catch (DllNotFoundException) {
        appender = IntPtr.Zero;
      }
      return appender;
    }

    /// <summary>
    /// Passes the schema hash, extended-info flag and key count through unchanged. If the library
    /// is missing, the call is silently skipped.
    /// </summary>
    public void SetMetadata(string schemaMd5, bool useExtendedInfo, int numKeys) {
      try {
        SetCategoryMetaData(_cppCategory, schemaMd5, useExtendedInfo, numKeys);
      }
      catch (DllNotFoundException) {
      }
    }

    /// <summary>
    /// This public overload shares its name with the private extern, and the inner call resolves to
    /// the native two-argument version.
    /// </summary>
    public void SendInfo(IntPtr logMessage) {
      try {
        SendInfo(_cppCategory, logMessage);
      }
      catch (DllNotFoundException) {
      }
    }
  }
}
