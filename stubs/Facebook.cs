// Stand-in for Facebook's Unity SDK: the game only imports its namespace.
namespace Facebook.Unity {
    /// <summary>
    /// FB has no members here, unlike the SDK's FB class.
    /// </summary>
    public static class FB {
    }
}
