/*
 * Provides empty virtual closing hooks that derived models override as needed.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
  public class BaseModel
  {
    public virtual void OnApplicationClosing()
    {
    }

    public virtual void WaitForApplicationClosingTasksToComplete()
    {
 
    }
  }
}
