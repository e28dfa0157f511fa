/*
 * Holds static read-only values: one eight-byte array and six short strings, which the existing
 * comments group into two sets of three.
 */
using DataAccess.Entities;

namespace KeysManager
{
    public static class userDATA
    {
        /// <summary>
        /// The field is readonly, so the array reference cannot be replaced, but its elements can
        /// still be overwritten.
        /// </summary>
        public static readonly byte[] NewUserPin = new byte[] { 49, 49, 49, 49, 49, 49, 49, 49};

        // пароли для работы с ключом
        public static readonly string x0001 = "0001";
        public static readonly string x0002 = "0002";
        public static readonly string x0003 = "0003";
        // пароли для программирвоания ключа
        public static readonly string a001 = "a001";
        public static readonly string a002 = "a002";
        public static readonly string a003 = "a003";
    }
}
