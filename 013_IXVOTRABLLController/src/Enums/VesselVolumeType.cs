namespace IXVOTRA.BLL.Controller.Enums
{
    /// <summary>
    /// 设定diag面板的容器体积的方式
    /// </summary>
    public enum VesselVolumeType
    {
        /// <summary>
        /// 自适应，根据diag的全部空气容积做为容器体积
        /// </summary>
        Adaption,

        /// <summary>
        /// The volume is given by hand rather than derived from the diag air volume.
        /// </summary>
        Manual,

        /// <summary>
        /// 正常，采用标准的保护接头容积体积=disabledAPI710UnitVolume_CC+Volume_CC,这个情况不会报警
        /// </summary>
        Normal
    }
}
