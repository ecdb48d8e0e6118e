/*
 * Filters trace messages with a 64-bit mask of main levels and, per main level, a 64-bit mask of
 * sub-levels. Each message that passes goes to the OnWriteLine callback, which
 * FileLogger.WriteLine matches. A main level finds its sub-level mask through the index of its
 * lowest set bit. Optional enum types turn numeric levels into names for GetLevelsText, and static
 * helpers build message text from enum ids and object arrays. A lock on the instance guards mask
 * and type state, and the callback runs under that lock only when EnableSyncAtNotify is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using ZalviRo.dordelix.Misc;

namespace ZalviRo.dordelix.Diagnostics
{
    public class TraceHelper
    {
        int counter = 0;
        /// <summary>
        /// Bit set of the main levels allowed to pass; it starts empty, so nothing is traced until
        /// EnableLevels is called.
        /// </summary>
        ulong enabledLevels = 0;
        public delegate void OnWriteLineDelegate(TraceHelper trace, ulong level, ulong subLevel, string s);
        public OnWriteLineDelegate OnWriteLine { get; set; }

        public bool EnableSyncAtNotify { get; set; }

        public TraceHelper()
        {
            init();
        }

        private void init()
        {
            for (int i = 0; i < 64; i++)
            {
                enabledSubLevels[i] = 0;
            }
        }

        Type mainLevelEnumType = null;
        /// <summary>
        /// Sub-level masks indexed by the lowest set bit of a main level, so each of the 64
        /// single-bit main levels has its own.
        /// </summary>
        ulong[] enabledSubLevels = new ulong[64];
        Dictionary<ulong, Type> mapLevelToSubLevelEnumType = new Dictionary<ulong, Type>();

        public void SetMainLevelEnumType(Type type)
        {
            lock (this)
            {
                mainLevelEnumType = type;
            }
        }

        public void SetSubLevelEnumType(object mainLevel, Type type)
        {
            lock (this)
            {
                // The object is unboxed to ulong, so it must be a boxed ulong or an enum whose
                // underlying type is ulong; otherwise InvalidCastException is thrown. The same
                // holds for every object level argument in this class.
                mapLevelToSubLevelEnumType[(ulong)mainLevel] = type;
            }
        }

        public void EnableLevels(object levelsToEnable)
        {
            lock (this)
            {
                enabledLevels |= (ulong)levelsToEnable;
            }
        }

        public void DisableLevels(object levelsToDisable)
        {
            lock (this)
            {
                enabledLevels &= ~(ulong)levelsToDisable;
            }
        }

        public void EnableSubLevels(object level, object subLevelsToEnable)
        {
            lock (this)
            {
                // For a main level with several bits set, only the mask of its lowest bit changes;
                // level 0x6, for example, updates index 1. Level 0 changes nothing.
                int ml = demultiplex((ulong)level);
                if (ml < 0)
                    return;
                enabledSubLevels[ml] |= (ulong)subLevelsToEnable;
            }
        }


        public void DisableSubLevels(object level, object subLevelsToDisable)
        {
            lock (this)
            {
                int ml = demultiplex((ulong)level);
                if (ml < 0)
                    return;
                enabledSubLevels[ml] &= ~(ulong)subLevelsToDisable;
            }
        }

        public void WriteLine(object mainLevel, object subLevel, string data)
        {
            if (!isTraceEnabled(mainLevel, subLevel))
                return;
            if (OnWriteLine != null)
            {
                // Without EnableSyncAtNotify, the callback may run on several threads at once.
                if (!EnableSyncAtNotify)
                    OnWriteLine(this, (ulong)mainLevel, (ulong)subLevel, data);
                else
                    lock (this)
                    {
                        OnWriteLine(this, (ulong)mainLevel, (ulong)subLevel, data);
                    }
            }
        }

        public void WriteLine(object mainLevel, object subLevel, ITraceHelperMsgProvider msgProvider, Enum id, params object[] data)
        {
            if (!isTraceEnabled(mainLevel, subLevel))
                return;
            if (OnWriteLine != null)
            {
                string msg;
                try
                {
                    // The message is built only after the level check passes and a callback is
                    // set. An exception from the provider becomes the message text instead of
                    // escaping.
                    msg = msgProvider.GetMessage(id, data);
                }
                catch (Exception e)
                {
                    msg = "Getting message for id " + id.ToString() + " threw an exception: " + e.Message;
                }
                if (!EnableSyncAtNotify)
                    OnWriteLine(this, (ulong)mainLevel, (ulong)subLevel, msg);
                else
                    lock (this)
                    {
                        OnWriteLine(this, (ulong)mainLevel, (ulong)subLevel, msg);
                    }
            }
        }

        public void GetLevelsText(ulong level, ulong subLevel, out string levelText, out string subLevelText)
        {
            // Hex is the fallback when no enum type is set or the lookup fails; level 16, for
            // example, gives "10".
            levelText = level.ToString("X");
            subLevelText = subLevel.ToString("X");
            Type mainLvlType = null, subLvlType = null;
            bool hasSubLvlType = false;
            // Type references are copied under the lock, and the slower name lookups run after it
            // is released.
            lock (this)
            {
                mainLvlType = mainLevelEnumType;
                hasSubLvlType = mapLevelToSubLevelEnumType.TryGetValue(level, out subLvlType);
            }
            tryGetText(level, mainLvlType, ref levelText);
            if (hasSubLvlType)
                tryGetText(subLevel, subLvlType, ref subLevelText);
        }

        public string GetLevelsText(ulong level, ulong subLevel, TraceHelperEnum includes)
        {
            string levelText, subLevelText;
            GetLevelsText(level, subLevel, out levelText, out subLevelText);
            string txt;
            if ((includes & TraceHelperEnum.IncludeDate) != 0)
                txt = DateTime.Now.ToString("yyyy.MM.dd.HH.mm.ss.fff") + "\t";
            else
                txt = string.Empty;
            if ((includes & TraceHelperEnum.IncludeTID) != 0)
                txt += AppDomain.GetCurrentThreadId().ToString() + "\t";
            // The result is tab-separated and ends with a tab. With no includes and no enum types,
            // levels 3 and 1 give "3", a tab, "1" and a tab.
            txt += levelText + "\t" + subLevelText + "\t";
            return txt;
        }

        public string GetLevelsText(ulong level, ulong subLevel)
        {
            return GetLevelsText(level, subLevel, TraceHelperEnum.All);
        }

        public string GetMessageStartWithLineCounter(Type enumType, Enum id)
        {
            int lineCounter = Interlocked.Increment(ref counter);
            return lineCounter.ToString() + "\t" + GetMessageStart(enumType, id);
        }

        public static string GetStringFromObjects(object[] data)
        {
            if (data == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (i != 0)
                    sb.Append("\t");
                // Example: {1, null, "x"} gives 1, <null> and x separated by tabs.
                sb.Append(data[i] == null ? "<null>" : data[i].ToString());
            }
            return sb.ToString();
        }

        public static string GetMessageStart(Type enumType, Enum id)
        {
            string messageStart = id.ToString();
            tryGetText(id, enumType, ref messageStart);
            return messageStart;
        }

        public static string GetDefaultMessage(Type enumType, Enum id, object[] data)
        {
            string message = GetMessageStart(enumType, id);
            // An empty array still adds the tab, so the message ends with a tab; only a null array
            // adds nothing.
            if (data != null)
                message += "\t" + GetStringFromObjects(data);
            return message;
        }

        private static void tryGetText(Enum level, Type type, ref string s)
        {
            try
            {
                // Any failure, from the conversion or from the lookup, leaves s unchanged.
                tryGetText((ulong)(Converter.ChangeObjectType(typeof(ulong), level)), type, ref s);
            }
            catch
            {
            }
        }

        private static void tryGetText(ulong level, Type type, ref string s)
        {
            try
            {
                // Enum.Parse also accepts numeric strings. For a value with no matching name it
                // still succeeds, and s becomes that number in decimal, or a comma-separated list
                // of names for a [Flags] enum. A null type throws inside the try and leaves s
                // unchanged.
                object o = Enum.Parse(type, level.ToString()); // ToString() enables parsing non-pow-of-2 values
                if (o != null)
                    s = o.ToString();
            }
            catch
            {
            }
        }

        private bool isTraceEnabled(object mainLevel, object subLevel)
        {
            ulong ml = (ulong)mainLevel;
            lock (this)
            {
                // Example: after EnableLevels(0x4) and EnableSubLevels(0x4, 0x3), WriteLine(0x4,
                // 0x2, ...) passes because 0x3 & 0x2 is nonzero, while sub-level 0x8 is dropped.
                if ((enabledLevels & ml) == 0)
                    return false;
            }
            // The main-level test has passed, so ml has a set bit and mIx is a valid index.
            int mIx = demultiplex(ml);
            ulong sl = (ulong)subLevel;
            if (sl < 0)
                return false;
            lock (this)
            {
                return (enabledSubLevels[mIx] & sl) != 0;
            }
        }

        private int demultiplex(ulong ml)
        {
            // Returns the index of the lowest set bit: 0x8 gives 3 and 0x6 gives 1. Level 0 gives
            // -1, which the sub-level setters treat as nothing to change.
            if (ml == 0)
                return -1;
            for (int i = 0; i < 64; i++)
            {
                if ((ml & 1) != 0)
                    return i;
                ml = ml >> 1;
            }
            return -1;
        }
    }
}
