using Scada.Data.Entities;

namespace SelroTor.Messages
{
    /// <summary>
    /// Sent by the roles screen after a save, so that the users screen refreshes its role choices.
    /// </summary>
    public class MessageRole
    {
        public MessageRole(List<Role> updateRoles, List<Role> addRoles, List<Role> removeRoles)
        {
            RemoveRoles = removeRoles;
        }

        /// <summary>The roles deleted by the save.</summary>
        public List<Role> RemoveRoles { get; }
    }
}
