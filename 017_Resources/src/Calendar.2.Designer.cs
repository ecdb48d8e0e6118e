namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Calendar {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Calendar() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.Calendar", typeof(Calendar).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string DayFriday {
            get {
                return ResourceManager.GetString("DayFriday", resourceCulture);
            }
        }
        
        public static string DayFridayMin {
            get {
                return ResourceManager.GetString("DayFridayMin", resourceCulture);
            }
        }
        
        public static string DayFridayShort {
            get {
                return ResourceManager.GetString("DayFridayShort", resourceCulture);
            }
        }
        
        public static string DayMonday {
            get {
                return ResourceManager.GetString("DayMonday", resourceCulture);
            }
        }
        
        public static string DayMondayMin {
            get {
                return ResourceManager.GetString("DayMondayMin", resourceCulture);
            }
        }
        
        public static string DayMondayShort {
            get {
                return ResourceManager.GetString("DayMondayShort", resourceCulture);
            }
        }
        
        public static string DaySaturday {
            get {
                return ResourceManager.GetString("DaySaturday", resourceCulture);
            }
        }
        
        public static string DaySaturdayMin {
            get {
                return ResourceManager.GetString("DaySaturdayMin", resourceCulture);
            }
        }
        
        public static string DaySaturdayShort {
            get {
                return ResourceManager.GetString("DaySaturdayShort", resourceCulture);
            }
        }
        
        public static string DaySunday {
            get {
                return ResourceManager.GetString("DaySunday", resourceCulture);
            }
        }
        
        public static string DaySundayMin {
            get {
                return ResourceManager.GetString("DaySundayMin", resourceCulture);
            }
        }
        
        public static string DaySundayShort {
            get {
                return ResourceManager.GetString("DaySundayShort", resourceCulture);
            }
        }
        
        public static string DayThursday {
            get {
                return ResourceManager.GetString("DayThursday", resourceCulture);
            }
        }
        
        public static string DayThursdayMin {
            get {
                return ResourceManager.GetString("DayThursdayMin", resourceCulture);
            }
        }
        
        public static string DayThursdayShort {
            get {
                return ResourceManager.GetString("DayThursdayShort", resourceCulture);
            }
        }
        
        public static string DayTuesday {
            get {
                return ResourceManager.GetString("DayTuesday", resourceCulture);
            }
        }
        
        public static string DayTuesdayMin {
            get {
                return ResourceManager.GetString("DayTuesdayMin", resourceCulture);
            }
        }
        
        public static string DayTuesdayShort {
            get {
                return ResourceManager.GetString("DayTuesdayShort", resourceCulture);
            }
        }
        
        public static string DayWednesday {
            get {
                return ResourceManager.GetString("DayWednesday", resourceCulture);
            }
        }
        
        public static string DayWednesdayMin {
            get {
                return ResourceManager.GetString("DayWednesdayMin", resourceCulture);
            }
        }
        
        public static string DayWednesdayShort {
            get {
                return ResourceManager.GetString("DayWednesdayShort", resourceCulture);
            }
        }
        
        public static string FirstDay {
            get {
                return ResourceManager.GetString("FirstDay", resourceCulture);
            }
        }
        
        public static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        public static string MonthApril {
            get {
                return ResourceManager.GetString("MonthApril", resourceCulture);
            }
        }
        
        public static string MonthAprilShort {
            get {
                return ResourceManager.GetString("MonthAprilShort", resourceCulture);
            }
        }
        
        public static string MonthAugust {
            get {
                return ResourceManager.GetString("MonthAugust", resourceCulture);
            }
        }
        
        public static string MonthAugustShort {
            get {
                return ResourceManager.GetString("MonthAugustShort", resourceCulture);
            }
        }
        
        public static string MonthDecember {
            get {
                return ResourceManager.GetString("MonthDecember", resourceCulture);
            }
        }
        
        public static string MonthDecemberShort {
            get {
                return ResourceManager.GetString("MonthDecemberShort", resourceCulture);
            }
        }
        
        public static string MonthFebruary {
            get {
                return ResourceManager.GetString("MonthFebruary", resourceCulture);
            }
        }
        
        public static string MonthFebruaryShort {
            get {
                return ResourceManager.GetString("MonthFebruaryShort", resourceCulture);
            }
        }
        
        public static string MonthJanuary {
            get {
                return ResourceManager.GetString("MonthJanuary", resourceCulture);
            }
        }
        
        public static string MonthJanuaryShort {
            get {
                return ResourceManager.GetString("MonthJanuaryShort", resourceCulture);
            }
        }
        
        public static string MonthJuly {
            get {
                return ResourceManager.GetString("MonthJuly", resourceCulture);
            }
        }
        
        public static string MonthJulyShort {
            get {
                return ResourceManager.GetString("MonthJulyShort", resourceCulture);
            }
        }
        
        public static string MonthJune {
            get {
                return ResourceManager.GetString("MonthJune", resourceCulture);
            }
        }
        
        public static string MonthJuneShort {
            get {
                return ResourceManager.GetString("MonthJuneShort", resourceCulture);
            }
        }
        
        public static string MonthMarch {
            get {
                return ResourceManager.GetString("MonthMarch", resourceCulture);
            }
        }
        
        public static string MonthMarchShort {
            get {
                return ResourceManager.GetString("MonthMarchShort", resourceCulture);
            }
        }
        
        public static string MonthMay {
            get {
                return ResourceManager.GetString("MonthMay", resourceCulture);
            }
        }
        
        public static string MonthMayShort {
            get {
                return ResourceManager.GetString("MonthMayShort", resourceCulture);
            }
        }
        
        public static string MonthNovember {
            get {
                return ResourceManager.GetString("MonthNovember", resourceCulture);
            }
        }
        
        public static string MonthNovemberShort {
            get {
                return ResourceManager.GetString("MonthNovemberShort", resourceCulture);
            }
        }
        
        public static string MonthOctober {
            get {
                return ResourceManager.GetString("MonthOctober", resourceCulture);
            }
        }
        
        public static string MonthOctoberShort {
            get {
                return ResourceManager.GetString("MonthOctoberShort", resourceCulture);
            }
        }
        
        public static string MonthSeptember {
            get {
                return ResourceManager.GetString("MonthSeptember", resourceCulture);
            }
        }
        
        public static string MonthSeptemberShort {
            get {
                return ResourceManager.GetString("MonthSeptemberShort", resourceCulture);
            }
        }
        
        public static string MonthView {
            get {
                return ResourceManager.GetString("MonthView", resourceCulture);
            }
        }
        
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        public static string Year {
            get {
                return ResourceManager.GetString("Year", resourceCulture);
            }
        }
        
        public static string YearView {
            get {
                return ResourceManager.GetString("YearView", resourceCulture);
            }
        }
    }
}
