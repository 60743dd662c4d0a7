namespace NetworkDetectiveHelper
{
    /// <summary>
    /// The inspector's name for Utility.EncryptionUtil; one implementation of the format.
    /// </summary>
    public static class EncryptionUtil
    {
        public static string Decrypt(string text)
        {
            return Utility.EncryptionUtil.Decrypt(text);
        }
    }
}
