/*
 * Carries the outcome of one Translate call for the host: the ErrorType and the raw input it came
 * from. Result returns the enum's numeric value (0 for NoError, 1 for IncorrectEncoding and 2 for
 * WrongHeader), while GetMessageError returns its name.
 */
using ForwardContracts;

namespace MiniPosPlugin
{
  public enum ErrorType
  {
    NoError,
    IncorrectEncoding,
    WrongHeader,
  }

  public class MiniPosReturnType : IReturnType
  {
    private ErrorType _errorType;
    private object _errorData;

    public MiniPosReturnType(ErrorType errorType, object errorData)
    {
      _errorType = errorType;
      _errorData = errorData;
    }
    #region IReturnType Members

    public object GetErrorData()
    {
      return _errorData;
    }

    public object GetErrorForPos()
    {
      return null;
    }

    public string GetMessageError()
    {
      return _errorType.ToString();
    }

    public long Result()
    {
      return (int)_errorType;
    }

    #endregion
  }

}
