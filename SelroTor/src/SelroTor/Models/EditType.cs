namespace SelroTor.Models {
    public enum EditType {
        /// <summary>
        /// NoChange is first, so a default EditType means no change.
        /// </summary>
        NoChange,   //面板无变化
        AddNew,    //添加新的对象
        Edited,    //对象被编辑
        Remove,    //对象被删除
    }
}
