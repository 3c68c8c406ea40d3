namespace TriPhoto
{
    /// <summary>
    /// Pile dans laquelle se trouve une image.
    /// </summary>
    public enum ImageState
    {
        /// <summary>
        /// Valeur par défaut : l'image n'est encore dans aucune pile, si bien que le premier
        /// passage à NON_CLASSE la range bien dans la liste non classée.
        /// </summary>
        AUCUN,
        NON_CLASSE,
        A_GARDER,
        A_SUPPRIMER,
        NON_DETERMINE
    }
}
