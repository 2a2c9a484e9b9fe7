using DryIoc;

namespace XvisualCommon.AutoRegister
{
    /// <summary>
    /// A module whose assembly's attributed types are registered; Loaded runs after them.
    /// A module needs a public parameterless constructor.
    /// </summary>
    public interface IXvisualModule
    {
        void Loaded(IContainer container);
    }
}
