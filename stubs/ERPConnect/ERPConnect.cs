namespace ERPConnect { public class _X {} }
namespace ERPConnect.BW { public class _X {} }
namespace ERPConnect.Queries { public class _X {} }
namespace ERPConnect.Utils { public class _X {} }
namespace ERPConnect.Idocs { public class _X {} }
