namespace ObnoLin
{
    /// <summary>
    /// Fixed texts of the contour web service: the contour types, the form fields and the links.
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>Closed outline; EntitiesUtils.ParseContourType reads it as type 1.</summary>
        public const string NatureContourType = "closed";
        public const string VillageBoundaryContourType = "open";
        public const string ColorParameter = "Farbe";
        /// <summary>The query parameter of a contour's link, followed by its external id.</summary>
        public const string IdParameter = "id=";
        public const string WebsiteBaseUrl = "https://maps.example/contours/view?" + IdParameter;
        /// <summary>Base address of the read API; a contour is read at ApiUrl + its id.</summary>
        public static string ApiUrl => Settings.Default.ContourApiUrl;
    }
}
