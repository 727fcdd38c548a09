// Replaces part of the matching library that the sample imports, which can't be had here.
// A stand-in for the licence module: it reads no file and always answers with an expired key.
using System;

namespace dataladder.Licensing
{
    public class RegistrationWrapper
    {
        /// <summary>
        /// Kept so the sample can set it; the stand-in reads no registration file.
        /// </summary>
        public string CustomPathForRegistrationFile { get; set; }

        /// <summary>
        /// Always the earliest date, so every check of the key finds it expired.
        /// </summary>
        public static DateTime ExpirationDate => DateTime.MinValue;
    }
}
