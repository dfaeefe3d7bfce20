// Stands in for the maker's library Brimerel.Adapt.BaseModel: the results that the SDK's calls return.
namespace Brimerel.Adapt.BaseModel;

public class BaseResultRoot
{
    public bool IsSuccess { get; set; }
    public string ReasonPhrase { get; set; }
    public string Error { get; set; }
    public string ErrorDetail { get; set; }
    public Exception Exception { get; set; }
}

public class BaseResult<T> : BaseResultRoot
{
    public T Result { get; set; }
}

/// <summary>The result of a call that answers with no body.</summary>
public class NullResult
{
}
