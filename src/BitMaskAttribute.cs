using System;

/// <summary>
/// Inspector marker for an enum field whose values are flags: the editor shows it as a multi-select
/// mask of the named enum type instead of a single choice. At run time it only carries the type.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class BitMaskAttribute : Attribute
{
    #region Fields
    private readonly Type m_EnumType;
    #endregion

    public BitMaskAttribute(Type enumType)
    {
        m_EnumType = enumType;
    }
}
