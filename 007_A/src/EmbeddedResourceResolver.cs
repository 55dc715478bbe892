namespace A {
    using System;
    using System.IO;
    using System.Reflection;
    
    
    /// <summary>
    ///    <para>
    ///       This class provides a handler for the
    ///       <see cref="System.AppDomain.ResourceResolve" />
    ///       event. It loads the assembly embedded in the running assembly under the
    ///       running assembly's own name and hands it back when a requested resource
    ///       is contained in it.
    ///    </para>
    /// </summary>
    sealed class EmbeddedResourceResolver {
        /// <summary>
        ///    <para>
        ///       This field stores
        ///       the loaded embedded <see cref="System.Reflection.Assembly" />.
        ///    </para>
        /// </summary>
        private static readonly Assembly embeddedAssembly
        ;
        
        /// <summary>
        /// <para>Loads the embedded assembly once per application domain.</para>
        /// </summary>
        static EmbeddedResourceResolver() {
            if ((embeddedAssembly == null)) {
                // The readonly field can only be assigned here, and this constructor runs before
                // Attach's first call. Any exception thrown while loading makes every later use of
                // the type fail with TypeInitializationException.
                System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();

                //get the name of the current executing assembly
                string sCurrentAssemblyName = a.GetName().Name;
                
                //now get all the embedded resources of the current assembly
                string[] sResourceNames = a.GetManifestResourceNames();
                
                //look for the embedded resource that has a matching name as 
                //the current assembly
                for (int i = 0; (i < sResourceNames.Length); i = (i + 1)) {
                    string s = sResourceNames[i];
                    // The resource name must equal the assembly's simple name exactly, with case
                    // and no extension. If nothing matches, the field stays null.
                    if ((sCurrentAssemblyName == s)) {
                        
                        //create a stream object from the resource that is embedded
                        //as part of the current assembly
                        Stream fStream = a.GetManifestResourceStream(sCurrentAssemblyName);
                        
                        //read the contents of the embedded resource into a byte array
                        byte[] result = OV.A(fStream);
                        
                        //load the assembly from the raw bytes
                        embeddedAssembly = System.Reflection.Assembly.Load(result);
                        
                        // Only the first matching resource is loaded. Manifest resource names are
                        // unique within an assembly.
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// <para>Initializes a new instance of the 
        ///    <see cref="A.EmbeddedResourceResolver" />
        ///     class.
        ///    </para>
        /// </summary>
        public EmbeddedResourceResolver() {
        }
        
        /// <summary>
        ///    <para>
        ///       It sets up <see cref="A.EmbeddedResourceResolver.OnResourceResolve" />
        ///       as the event handler for the <see cref="System.AppDomain.ResourceResolve" />
        ///       event.
        ///    </para>
        /// </summary>
        internal static void Attach() {
            //we hook up a handler to be called if the runtime fails to find
            //the assembly that contains the requested resource.
            AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(EmbeddedResourceResolver.OnResourceResolve);
        }
        
        /// <summary>
        ///    <para>
        ///       It is fired when the runtime fails to find the
        ///       assembly containing a specific resource.
        ///    </para>
        /// </summary>
        /// <param name="sender">
        ///    <para>
        ///       This argument is the object invoking the method.
        ///    </para>
        /// </param>
        /// <param name="args">
        ///    <para>
        ///       This argument is the information about the event that was fired.
        ///    </para>
        /// </param>
        /// <returns>
        ///    <para>
        ///       This method returns the embedded <see cref="System.Reflection.Assembly" />
        ///       if it holds the requested resource, otherwise null.
        ///    </para>
        /// </returns>
        private static Assembly OnResourceResolve(object sender, ResolveEventArgs args) {
            //iterate the embedded resources looking for a resource name that matches the name of the
            //requested resource
            if ((embeddedAssembly != null)) {
                // A resource belongs to the embedded assembly only if args.Name exactly matches
                // one of its manifest resource names.
                string[] sResourceNames = embeddedAssembly.GetManifestResourceNames();
                for (int i = 0; (i < sResourceNames.Length); i = (i + 1)) {
                    string s = sResourceNames[i];
                    if ((s == args.Name)) {
                        return embeddedAssembly;
                    }
                }
                // Returning null lets the runtime go on to other handlers or report the resource
                // as not found.
                return null;
            }
            // This is reached only when nothing was loaded, so it always returns null.
            return embeddedAssembly;
        }
    }
}
