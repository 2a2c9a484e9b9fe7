/*
 * Holds the string token that tags roles-update messages passed between components.
 */
namespace SelroTor.Messages {
    public static class MessagingTokens {
        public const string MessageRolesUpdata = "MessageRolesUpdata";
    }
}
