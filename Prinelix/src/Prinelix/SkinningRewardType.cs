namespace Prinelix
{
    // What a skinned carcass gives: meat by animal size, or rawhide.
    public enum SkinningRewardType
    {
        Small,
        Medium,
        Large,
        Rawhide
    }
}
