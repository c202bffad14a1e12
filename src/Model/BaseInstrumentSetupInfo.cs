/*
 * Base model whose virtual GenerateInstrumentSetup does nothing until overridden.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    public class BaseInstrumentSetupInfo : BaseModel
    {
        public virtual void GenerateInstrumentSetup()
        {
        }
    }
}
