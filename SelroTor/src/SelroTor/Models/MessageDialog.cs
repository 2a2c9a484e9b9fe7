namespace SelroTor.Models {
    /// <summary>
    /// 按键类型
    /// </summary>
    public enum MessageViewType {
        YesType,
        YesNoType,
        YesNoCancelType,
    }

    /// <summary>
    /// 选择结果
    /// </summary>
    public enum MessageViewResult {
        /// <summary>
        /// Values start at zero, so default(MessageViewResult) is YesResult.
        /// </summary>
        YesResult,
        NoResult,
        CancelResult,
    }
}
