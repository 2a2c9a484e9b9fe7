// Types that the IDE names by alias (SelroTor/src/Alias.cs) or by namespace import only; no code uses their members.
namespace XvisualCommon.Models
{
    public class BllUserNode { }

    public class Device { }

    public class Tag { }
}

namespace XvisualCommon
{
    public static class GenericModelMapper { }
}

namespace XvisualCommon.AgentVariable
{
    public class AgentVariableNode { }
}
