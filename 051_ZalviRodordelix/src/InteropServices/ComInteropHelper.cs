using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace ZalviRo.dordelix.InteropServices
{
    /// <summary>
    /// Releases all release-able Com objects, when Disposed is called
    /// <para>
    /// To Release the Com Object, we use the statndard call of
    /// Marshal.ReleaseComObject
    /// </para>
    /// </summary>
    public class AutoReleaseComObjects : System.Collections.Generic.List<object>, System.IDisposable //use to relase by refereñce, all that was used... to call its com release method and free resorces... need to call withaut reason... to be able to remove the COm from the memory
    {
        private bool _disposed;

        /// <summary>
        /// Create an empty instance of AutoReleaseComObjects
        /// </summary>
        public AutoReleaseComObjects()
        {
        }

        /// <summary>
        /// Create an instance of AutoReleaseComObjects , and adds the object instance
        /// </summary>
        /// <param name="obj">single object to create the list with</param>
        public AutoReleaseComObjects(object obj)
        {
            Add(obj);
        }

        /// <summary>
        /// Create an instance of AutoReleaseComObjects , and adds the an array of objects
        /// </summary>
        /// <param name="objs">a list of objects to create the list with</param>
        public AutoReleaseComObjects(object[] objs)
        {
            AddRange(objs);
        }

        /// <summary>
        /// Create an instance of AutoReleaseComObjects , and adds the a list of objects
        /// </summary>
        /// <param name="objs">a list of objectss to create the list with</param>
        public AutoReleaseComObjects(System.Collections.Generic.IList<object> objs)
            : this()
        {
            this.AddRange(objs);
        }

        /// <summary>
        /// Inserts an object at the start of the List
        /// </summary>
        /// <param name="obj">the object to insert</param>
        new public void Insert(object obj)
        {
            // Hides List.Insert(int, object). Releasing runs from index 0 upward, so objects put
            // in with Insert are released first and objects added with Add are released last. E.g.
            // an object inserted after its parent is released before the parent.
            base.Insert(0, obj);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                //----------------------------------------------------------------------------------
                // So our method will always release objects in the correct order
                // last inserted, first released.
                // (supposes that the objects were inserted in the correct order)
                // This kind of release solves errors like
                // "Value does not fall within the expected range" n
                // that occur when the use release a worksheet, and then release the workbook

                
                foreach (var item in this)
                {
                    try
                    {
                        // ReleaseComObject drops one reference per entry, so an object listed
                        // twice is released twice. A non-COM object makes it throw; the empty
                        // catch skips it and the rest are still released.
                        if (item != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                //----------------------------------------------------------------------------------
                this.Clear();
            }
            // Set even when disposing is false, so later Dispose calls do nothing. After a normal
            // Dispose the list is also empty.
            _disposed = true;
        }

        public new void Dispose()
        {
            Dispose(true);
        }


    }


    //Experimental version, For now,use this one on you risk, instead of the older class
    public class AutoReleaseComObjectsNEW : System.Collections.Generic.List<object>, System.IDisposable //use to relase by refereñce, all that was used... to call its com release method and free resorces... need to call withaut reason... to be able to remove the COm from the memory
    {

        private bool _disposed;
        public AutoReleaseComObjectsNEW()
        {
        }

        /// <summary>
        /// Create an instance of AutoReleaseComObjects , and adds the object instance
        /// </summary>
        /// <param name="obj">single object to create the list with</param>
        public AutoReleaseComObjectsNEW(object obj)
        {
            Add(obj);
        }

        /// <summary>
        /// Create an instance of AutoReleaseComObjects , and adds the an array of objects
        /// </summary>
        /// <param name="objs">a list of objects to create the list with</param>
        public AutoReleaseComObjectsNEW(object[] objs)
        {
            AddRange(objs);
        }

        /// <summary>
        /// Create an instance of AutoReleaseComObjects , and adds the a list of objects
        /// </summary>
        /// <param name="objs">a list of objectss to create the list with</param>
        public AutoReleaseComObjectsNEW(System.Collections.Generic.IList<object> objs)
            : this()
        {
            this.AddRange(objs);
        }

        /// <summary>
        /// Inserts an object at the start of the List
        /// </summary>
        /// <param name="obj">the object to insert</param>
        new public void Insert(object obj)
        {
            base.Insert(0, obj);
        }

        /// <summary>
        /// Hides List.Clear. On this type a plain Clear() call binds here and releases, but through
        /// a List&lt;object&gt; reference the base Clear only drops the entries. finalRelease true
        /// makes the second pass bring each reference count to zero.
        /// </summary>
        public void Clear(bool finalRelease = false)
        {
            try
            {
                System.Collections.Generic.List<GCHandle> handles = new List<GCHandle>();

                //----------------------------------------------------------------------------------
                // So our method will always release objects in the correct order
                // last inserted, first released.
                // (supposes that the objects were inserted in the correct order)
                // This kind of release solves errors like
                // "Value does not fall within the expected range" n
                // that occur when the use release a worksheet, and then release the workbook
                
                foreach (var item in this)
                {
                    if (item != null)
                    {
                        // Normal handles keep every item reachable after base.Clear removes the
                        // list's references, so the release passes below still reach them. Each
                        // handle is freed at the end of the second pass.
                        var handle = GCHandle.Alloc(item);
                        handles.Add(handle);
                    }
                }
                base.Clear();

                // Every non-null item is released twice in all: once here and once in the loop
                // below, or fully there when finalRelease is true. Both passes run from index 0.
                foreach (var handle in handles)
                {
                    var item = handle.Target;

                    if (item != null)
                    {
                        // Every non-null entry must be a COM object. A non-COM one makes
                        // ReleaseComObject throw; that entry is skipped and the clean-up
                        // goes on.
                        try
                        {
                            Marshal.ReleaseComObject(item);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                foreach (var handle in handles)
                {
                    var item = handle.Target;

                    if (item != null)
                    {
                        try
                        {
                            if (finalRelease)
                                Marshal.FinalReleaseComObject(item);
                            else
                                Marshal.ReleaseComObject(item);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    
                    
                    handle.Free();
                }
                handles.Clear();

                //-------------------COLLECT GARBACE.... WORAROUND, TO MAKE ADDIN, RELOADABLE AFTER RELEASEING THE COM OBJECT
                System.GC.Collect(0, GCCollectionMode.Forced, true);
                System.GC.Collect(1, GCCollectionMode.Forced, true);
                System.GC.Collect(2, GCCollectionMode.Forced, true);

            }
            catch (Exception)
            {
                
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Dispose goes through Clear(false), so each object is released twice and never with
            // FinalReleaseComObject.
            if (disposing)
            {
                //----------------------------------------------------------------------------------
                // So our method will always release objects in the correct order
                // last inserted, first released.
                // (supposes that the objects were inserted in the correct order)
                // This kind of release solves errors like
                // "Value does not fall within the expected range" n
                // that occur when the use release a worksheet, and then release the workbook
                this.Clear(false);


                //----------------------------------------------------------------------------------
                
            }
            _disposed = true;
        }

        public new void Dispose()
        {
            Dispose(true);
        }
    }
    
    /// <summary>
    /// Useful for directly mirror a vbscript call like 
    /// .MyCommandButton.Click
    /// Keeps a reference on the IUnknown pointer of a COM object until released.
    /// This class dio that
    /// 1 call of Marshal.GetIUnknownForObject inside LockUnlockComObject constructor to increase the internal reference count
    /// 2 call of Marshal.Release inside LockUnlockComObject.Release makes the real Release
    /// </summary>
    public class LockUnlockComObject : System.IDisposable
    {
        IntPtr iu;

        /// <summary>
        /// Call "Marshal.GetIUnknownForObject" and keeps the IUnknown Pointer...
        /// </summary>
        /// <param name="obj"></param>
        public LockUnlockComObject(object obj)
        {
            // GetIUnknownForObject adds one reference, which stays until Release. With no
            // finalizer here, it is never dropped unless Release or Dispose is called.
            iu = Marshal.GetIUnknownForObject(obj);
        }

        /// <summary>
        /// Called by Dispose...
        /// </summary>
        public void Release()
        {
            // Zeroing the pointer makes repeated Release or Dispose calls do nothing, so the
            // reference is dropped exactly once.
            if (IntPtr.Zero != iu)
            {
                Marshal.Release(iu);
                iu = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Release the forces a free call...
        /// </summary>
        public void Dispose()
        {
            Release();
        }
        
    }
}
