namespace Talrotro.OfficeTools.DataModel
{
    /// <summary>
    /// Facts of this build that requests carry.
    /// </summary>
    public static class BuildInfoResources
    {
        /// <summary>
        /// The language of the build's texts, which the services answer in: 0 is English.
        /// </summary>
        public const int LanguageId = 0;
    }
}
