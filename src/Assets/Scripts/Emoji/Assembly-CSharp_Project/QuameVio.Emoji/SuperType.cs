namespace QuameVio.Emoji
{
    // Values match the whichSuper codes the super bubbles pass to PopBySuper.
    public enum SuperType
    {
        SuperChomp = -1,
        SplitChomp = -2,
        BounceChomp = -3,
        LineChomp = -4,
        Squash = -5
    }
}
