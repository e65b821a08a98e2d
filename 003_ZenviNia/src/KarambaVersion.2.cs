namespace ZenviNia
{
    /// <summary>
    /// None is first, so it is the default value 0; later members count upward in listed order.
    /// </summary>
    public enum KarambaVersion { None, v1_3_0, v1_3_1, v1_3_2, v1_3_3, v2_0_0, v2_2 }
}
