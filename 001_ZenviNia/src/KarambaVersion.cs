/*
 * Defines named version values, with None as the zero default.
 */
namespace ZenviNia
{
    public enum KarambaVersion
    {
        None = 0,
        v1_3_0,
        v1_3_1,
        v1_3_2,
        v1_3_3,
        v2_0_0,
        v2_2,
        v3_0,
        v3_1,
        /// <summary>
        /// Values follow declaration order, so v1_0 is 9, above v3_1's 8.
        /// </summary>
        v1_0,
        v1_1,
        v1_2,
        v1_15,
        v2_1
    }
}
