/*
 * Pairs an untyped pointer to a native object with a tag naming the constructor that supplied it,
 * so one value can carry a project, exhibit, method, data object or scalar. Callers get the
 * pointer back through the implicit conversions.
 */
using System.Runtime.CompilerServices;


internal struct RPHandle
{
  private unsafe void* m_pNativeObj;

  /// <summary>
  /// Set only by the constructors; a default handle has the zero value Null and a null pointer.
  /// </summary>
  private RPHandle.InternalType m_type;

  public unsafe RPHandle(CScalar* v)
  {
    m_pNativeObj = v;
    m_type = RPHandle.InternalType.Scalar;
  }

  public unsafe RPHandle(CDataObject* v)
  {
    m_pNativeObj = v;
    m_type = RPHandle.InternalType.DataObject;
  }

  public unsafe RPHandle(CMethod* v)
  {
    m_pNativeObj = v;
    m_type = RPHandle.InternalType.Method;
  }

  public unsafe RPHandle(CExhibit* v)
  {
    m_pNativeObj = v;
    m_type = RPHandle.InternalType.Exhibit;
  }

  public unsafe RPHandle(CProject* v)
  {
    m_pNativeObj = v;
    m_type = RPHandle.InternalType.Project;
  }

  /// <summary>
  /// Clears only the pointer; m_type keeps its tag.
  /// </summary>
  public unsafe void Reset()
  {
    m_pNativeObj = null;
  }

  /// <summary>
  /// Each conversion reinterprets the stored pointer without checking m_type, so the caller must
  /// know which kind the handle holds.
  /// </summary>
  public static unsafe implicit operator CProject*(RPHandle v)
  {
    return (CProject*)v.m_pNativeObj;
  }

  public static unsafe implicit operator CExhibit*(RPHandle v)
  {
    return (CExhibit*)v.m_pNativeObj;
  }

  public static unsafe implicit operator CMethod*(RPHandle v)
  {
    return (CMethod*)v.m_pNativeObj;
  }

  public static unsafe implicit operator CFormula*(RPHandle v)
  {
    return (CFormula*)v.m_pNativeObj;
  }

  public static unsafe implicit operator CDataObject*(RPHandle v)
  {
    return (CDataObject*)v.m_pNativeObj;
  }

  public static unsafe implicit operator CScalar*(RPHandle v)
  {
    return (CScalar*)v.m_pNativeObj;
  }

  public enum InternalType
  {
    Null,
    Project,
    Exhibit,
    Method,
    DataObject,
    Scalar
  }
}
