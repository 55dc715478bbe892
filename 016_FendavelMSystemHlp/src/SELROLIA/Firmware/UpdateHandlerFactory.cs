using Fendavel.CommonUtils;
using System;
using System.Collections.Generic;

namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    public class UpdateHandlerFactory
    {
        /// <summary>
        /// Adds a new handler to the UpdateHandleFactory
        /// </summary>
        /// <typeparam name="V">Type of the new handler</typeparam>
        public void Add<V>() where V : IUpdateHandler, new()
        {
            V adding = new V();
            _elements.Add(adding);
        }

        /// <summary>
        /// Adds a new handler to the UpdateHandleFactory
        /// </summary>
        /// <typeparam name="V">Type of the new handler</typeparam>
        /// <param name="handler">handler to add</param>
        public void Add<V>(V handler) where V : IUpdateHandler
        {
            _elements.Add(handler);
        }

        /// <summary>
        /// creates a IUpdateHandler from Firmware Descriptor
        /// </summary>
        /// <param name="key">Descriptor of ProductClass, ModelName and Firmware Version</param>
        /// <returns>UpdateHandler as specified in ModelName.xml</returns>
        public IUpdateHandler Create(IFirmwareDescriptor key, List<Firmware> firmwareList)
        {
            // Logs before the null check, so a null key throws here before the argument test runs.
            OutputHelper.WriteLine("Trying to create handler for firmware producClass: {0}, modelName: {1}, version: {2}", key.ProductClass, key.ModelName, key.FirmwareVersion);

            ParameterTester.TestObjectArgumentsOnNull(key, firmwareList, key.ModelName, key.ProductClass, key.FirmwareVersion);

            // Throws NotSupportedException when the firmware list holds no entry for the model.
            string handlerClass = FindHandlerClass(key, firmwareList);

            // check if we have handler for class
            foreach (IUpdateHandler updateHandler in _elements)
            {
                if (updateHandler.IsSupportedHandlerClass(handlerClass) && updateHandler.IsSupportedFirmware(key))
                {
                    OutputHelper.WriteLine("Found IUpdateHandler to handle Firmware: {0}", updateHandler.GetType().Name);
                    return updateHandler;
                }
            }
            throw new NotSupportedException(String.Format("Found no handler for handlerClass: {0}, model: {1}, firmware version: {2}", handlerClass, key.ModelName, key.FirmwareVersion));

        }

        /// <summary>
        /// Returns the handler class of the first list entry whose model name matches and whose
        /// product class matches or whose handler class is the Speedport one. Example: a Speedport
        /// entry with the same model name matches even under another product class.
        /// </summary>
        private string FindHandlerClass(IFirmwareDescriptor key, List<Firmware> firmwareList)
        {
            foreach (Firmware descriptor in firmwareList)
            {
                if (descriptor.ProductClass == key.ProductClass || descriptor.HandlerClass == SpeedportUpdateHandler.GetHandlerClass)
                {
                    if (descriptor.ModelName == key.ModelName)
                    {
                        OutputHelper.WriteLine("For modelName: {0}, found HandlerClass in XML: {1}", descriptor.ModelName, descriptor.HandlerClass);
                        return descriptor.HandlerClass;
                    }
                }
            }
            throw new NotSupportedException(String.Format("Found no handler class for model: {0}", key.ModelName));
        }

        /// <summary>
        /// This is the list of handlers known to the factory
        /// </summary>
        private List<IUpdateHandler> _elements = new List<IUpdateHandler>();

        /// <summary>
        /// This is the list of models per productClass
        /// </summary>
        private Dictionary<string, List<string>> _modelsPerClass = new Dictionary<string, List<string>>();
    }
}
