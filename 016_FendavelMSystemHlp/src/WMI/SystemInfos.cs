/*
 * Collects hardware, security-product, service, Internet Explorer zone and Automatic Updates
 * information from WMI and the registry, and returns it as plain data objects or formatted
 * strings. Each WMI method follows the same path: it opens a ManagementObjectSearcher and walks
 * the rows, copying properties into new objects and disposing each row. A finally block then
 * disposes the searcher and collection. Most methods turn any exception into a null result, while
 * GetDiskInfos returns what it gathered. Byte counts from the RAM, disk and share methods all go
 * through Convert2MemorySpace, and caller text placed in WQL literals goes through
 * EscapeWqlString. Every member is static and no state is kept between calls, so no call order is
 * required.
 */
using Fendavel.MSystemHlp.OS;
using System;
using System.Collections.Generic;
using System.Management;

namespace Fendavel.MSystemHlp.WMI
{
	public static class SystemInfos
	{
		/// <summary>
		/// Returns total physical memory as text, e.g. "4,00 GB" for 4294967296 bytes, or null if
		/// the query or the OS check throws. On Vista without a service pack the flag passed to
		/// Convert2MemorySpace switches to whole-number output, so the same bytes read "4096 MB"
		/// instead.
		/// </summary>
		public static string GetRAM()
		{
			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
			string result;
			try
			{
				// Only TotalPhysicalMemory is requested from root\cimv2, so each row carries that
				// one value.
				ManagementScope scope = new ManagementScope("\\root\\cimv2");
				ObjectQuery query = new ObjectQuery("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
				managementObjectSearcher = new ManagementObjectSearcher(scope, query);
				managementObjectCollection = managementObjectSearcher.Get();
				ulong num = 0uL;
				ulong num2 = 0uL;
                bool bIsVistaNoSp = false;
				// The total sums every returned Win32_ComputerSystem row; with no rows it stays 0
				// and the result is "0 B".
				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					num2 = Convert.ToUInt64(managementObject["TotalPhysicalMemory"]);
					num += num2;
                    // Each row is disposed as soon as its value is read; the collection and
                    // searcher are released in finally.
                    managementObject.Dispose();
				}
                bIsVistaNoSp = false;
                // The flag is set only when both checks hold: the OS is Vista and its service pack
                // major number is 0.
                if (OSInfo.IsOSWinVista())
                {
                    if (OSInfo.GetServicePackMajor().Equals(0))
                    {
                        bIsVistaNoSp = true;
                    }
                }
				result = SystemInfos.Convert2MemorySpace(num,bIsVistaNoSp);
			}
			catch (Exception )
			{
				result = null;
			}
			finally
			{
				if (managementObjectSearcher != null)
				{
					managementObjectSearcher.Dispose();
					managementObjectSearcher = null;
				}
				if (managementObjectCollection != null)
				{
					managementObjectCollection.Dispose();
					managementObjectCollection = null;
				}
			}
			return result;
		}
		/// <summary>
		/// Lists physical drives that report a media type, each with the volumes reached through
		/// the drive → partition → logical disk associations. Any exception is swallowed and the
		/// drives gathered so far are returned. A drive being processed at that moment is already
		/// in the list with only the volumes read before the failure.
		/// </summary>
		public static DiskDriveInfo[] GetDiskInfos()
		{

			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
			// The searchers, collections and enumerators for both nested association levels live
			// at method scope so the finally block can dispose whichever set is still open when
			// the loops end or throw.
			ManagementObjectSearcher managementObjectSearcher2 = null;
			ManagementObjectCollection managementObjectCollection2 = null;
			ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = null;
			ManagementObjectSearcher managementObjectSearcher3 = null;
			ManagementObjectCollection managementObjectCollection3 = null;
			ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator2 = null;
			List<DiskDriveInfo> list = new List<DiskDriveInfo>();
			try
			{
				// MediaType<> null leaves out drives that report no media type.
				ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_DiskDrive where MediaType<> null");
				managementObjectSearcher = new ManagementObjectSearcher(query);
				managementObjectCollection = managementObjectSearcher.Get();
				DiskDriveInfo diskDriveInfo = null;
				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					// num starts as the drive's byte count and has each volume's size subtracted
					// below, leaving the space not covered by any volume.
					ulong num = Convert.ToUInt64(managementObject["Size"]);
					diskDriveInfo = new DiskDriveInfo();
					// DeviceID, Size and Caption are read with ToString directly, so a drive
					// missing one of them throws into the catch before it is added, and the scan
					// stops there.
					diskDriveInfo._strDiskDriveDeviceID = managementObject["DeviceID"].ToString();
					// The drive size is kept as the raw WMI byte string, unlike the volume sizes,
					// which are formatted.
					diskDriveInfo._DiskDriveSize = managementObject["Size"].ToString();
					diskDriveInfo._strCaption = managementObject["Caption"].ToString();
					// The drive is added before its volumes are filled in; later additions to its
					// _logicalInfoList still show through this same reference.
					list.Add(diskDriveInfo);
					// A RelatedObjectQuery on this object path with RelatedClass set returns the
					// partitions associated with the drive.
					ObjectQuery query2 = new RelatedObjectQuery("Win32_DiskDrive.DeviceID='" + diskDriveInfo._strDiskDriveDeviceID + "'")
					{
						RelatedClass = "Win32_DiskPartition"
					};
					// The previous drive's partition query objects are disposed, enumerator first,
					// then collection, then searcher, before the variables are reused.
					if (managementObjectEnumerator != null)
					{
						managementObjectEnumerator.Dispose();
						managementObjectEnumerator = null;
					}
					if (managementObjectCollection2 != null)
					{
						managementObjectCollection2.Dispose();
						managementObjectCollection2 = null;
					}
					if (managementObjectSearcher2 != null)
					{
						managementObjectSearcher2.Dispose();
						managementObjectSearcher2 = null;
					}
					managementObjectSearcher2 = new ManagementObjectSearcher(query2);
					managementObjectCollection2 = managementObjectSearcher2.Get();
					managementObjectEnumerator = managementObjectCollection2.GetEnumerator();
					ManagementBaseObject managementBaseObject = null;
					while (managementObjectEnumerator.MoveNext())
					{
						managementBaseObject = managementObjectEnumerator.Current;
						string text = managementBaseObject.GetPropertyValue("DeviceID").ToString();
						// Each partition becomes the source of a second association query that
						// yields its logical disks.
						ObjectQuery query3 = new RelatedObjectQuery("Win32_DiskPartition.DeviceID='" + text + "'")
						{
							RelatedClass = "Win32_LogicalDisk"
						};
						// Same release-before-reuse step as for the partition query, done once per
						// partition.
						if (managementObjectEnumerator2 != null)
						{
							managementObjectEnumerator2.Dispose();
							managementObjectEnumerator2 = null;
						}
						if (managementObjectCollection3 != null)
						{
							managementObjectCollection3.Dispose();
							managementObjectCollection3 = null;
						}
						if (managementObjectSearcher3 != null)
						{
							managementObjectSearcher3.Dispose();
							managementObjectSearcher3 = null;
						}
						managementObjectSearcher3 = new ManagementObjectSearcher(query3);
						managementObjectCollection3 = managementObjectSearcher3.Get();
						managementObjectEnumerator2 = managementObjectCollection3.GetEnumerator();
						LogicalDiskInfo logicalDiskInfo = null;
						ManagementBaseObject managementBaseObject2 = null;
						ulong num2 = 0uL;
						while (managementObjectEnumerator2.MoveNext())
						{
                            managementBaseObject2 = managementObjectEnumerator2.Current;
							logicalDiskInfo = new LogicalDiskInfo();
							// Each volume's size and free space are formatted with two decimals,
							// and its raw size is subtracted from the drive total.
							num2 = Convert.ToUInt64(managementBaseObject2["Size"]);
							logicalDiskInfo._sSize = SystemInfos.Convert2MemorySpace(num2,false);
							logicalDiskInfo._sFreeSpace = SystemInfos.Convert2MemorySpace(Convert.ToUInt64(managementBaseObject2["FreeSpace"]), false);
							// Volume DeviceID and VolumeName are also read with ToString, so a
							// null VolumeName ends the scan with this drive holding only the
							// volumes read before it.
							logicalDiskInfo._sDeviceID = managementBaseObject2["DeviceID"].ToString();
							logicalDiskInfo._sVolumeName = managementBaseObject2["VolumeName"].ToString();
							num -= num2;
							diskDriveInfo._logicalInfoList.Add(logicalDiskInfo);
                            if (managementBaseObject2 != null)
                            {
                                managementBaseObject2.Dispose();
                            }
						}
                        if (managementBaseObject != null)
                        {
                            managementBaseObject.Dispose();
                        }
					}
					
					// Leftover space is stored only when it exceeds 1,000,000,000 bytes; otherwise
					// the field stays null. Example: a 500,107,862,016-byte drive with one
					// 499,000,000,000-byte volume leaves 1,107,862,016 bytes, shown as "1,03 GB".
					if (num > 1000000000uL)
					{
						diskDriveInfo._noPartitionDiskDriveSpace = SystemInfos.Convert2MemorySpace(num,false);                        
					}
                    managementObject.Dispose();
				}
			}
			catch (Exception )
			{
            }
            finally
            {
                // Final cleanup covers the outer drive query and the last partition and
                // logical-disk query sets, which the loops leave open.
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
                if (managementObjectSearcher2 != null)
                {
                    managementObjectSearcher2.Dispose();
                    managementObjectSearcher2 = null;
                }
                if (managementObjectCollection2 != null)
                {
                    managementObjectCollection2.Dispose();
                    managementObjectCollection2 = null;
                }
                if (managementObjectEnumerator != null)
                {
                    managementObjectEnumerator.Dispose();
                    managementObjectEnumerator = null;
                }
                if (managementObjectSearcher3 != null)
                {
                    managementObjectSearcher3.Dispose();
                    managementObjectSearcher3 = null;
                }
                if (managementObjectCollection3 != null)
                {
                    managementObjectCollection3.Dispose();
                    managementObjectCollection3 = null;
                }
                if (managementObjectEnumerator2 != null)
                {
                    managementObjectEnumerator2.Dispose();
                    managementObjectEnumerator2 = null;
                }
            }
			return list.ToArray();
		}
		/// <summary>
		/// Returns a one-element array holding the first processor's registry name, with its clock
		/// speed appended when the "~MHz" value parses. Example: a value of 2400 appends two
		/// spaces, then 2.40 formatted in the current culture and "GHz". If the name lookup does
		/// not succeed, no speed is read and the element is whatever the helper left in text.
		/// </summary>
		public static string[] GetProcessor()
		{
			

			string text;
			RegistryError registryError = RegistryError.SUCCESS;
			// Only processor entry 0 is read, so the text describes the first CPU entry.
			string subKey = "HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0\\";
			 registryError = RegistryHelper.GetValueHKLM(subKey, "ProcessorNameString", "", out text);
			if (registryError == RegistryError.SUCCESS)
			{
				object obj;
				registryError = RegistryHelper.GetValueHKLM(subKey, "~MHz", "", out obj);
                double value;
                double result = 0.0;
                // A speed that is missing or does not parse leaves the name unchanged; a null obj
                // throws on ToString, which the empty catch absorbs.
                try
                {
                    if (double.TryParse(obj.ToString(),out value))
                    {
                        result = value / 1000.0;
                        text = text + "  " + result.ToString("N2") + "GHz";
                    }   
                }
                catch (Exception ) { }
                
			}

		
            return new string[]
			{
				text 
			};
		}
		/// <summary>
		/// Reads antivirus entries from root\SecurityCenter2 into the shared
		/// VistaSecurityProductInfos shape, tagged "AntivirusProduct". Each property is copied only
		/// when present, so absent ones keep null, Guid.Empty or 0. Any failure returns null rather
		/// than a partial array, and no products give an empty array.
		/// </summary>
		public static VistaSecurityProductInfos[] GetAntivirusInfosVISTA()
		{
			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
			List<VistaSecurityProductInfos> list = new List<VistaSecurityProductInfos>();
			try
			{
				ManagementScope scope = new ManagementScope("\\root\\SecurityCenter2");
				ObjectQuery query = new ObjectQuery("SELECT * FROM AntiVirusProduct");
				managementObjectSearcher = new ManagementObjectSearcher(scope, query);
				managementObjectCollection = managementObjectSearcher.Get();
				VistaSecurityProductInfos vistaSecurityProductInfos = null;
				object obj = null;

				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					vistaSecurityProductInfos = new VistaSecurityProductInfos();
					vistaSecurityProductInfos.Type = "AntivirusProduct";
					obj = managementObject["displayName"];
					if (obj != null)
					{
						vistaSecurityProductInfos.displayName = obj.ToString();
					}
					obj = managementObject["instanceGUID"];
					if (obj != null)
					{
						// An instanceGUID string the Guid constructor rejects throws
						// FormatException, which lands in the catch and discards every entry read
						// so far.
						vistaSecurityProductInfos.instanceGUID = new Guid(obj.ToString());
					}
					obj = managementObject["pathToSignedProductExe"];
					if (obj != null)
					{
						vistaSecurityProductInfos.pathToSignedProductExe = obj.ToString();
					}
					obj = managementObject["pathToSignedReportingExe"];
					if (obj != null)
					{
						vistaSecurityProductInfos.pathToSignedReportExe = obj.ToString();
					}
					obj = managementObject["productState"];
					if (obj != null)
					{
						// productState is kept as the raw UInt32; its bits are not decoded here.
						vistaSecurityProductInfos.productState = Convert.ToUInt32(obj);
					}
					list.Add(vistaSecurityProductInfos);
                    managementObject.Dispose();
				}
			}
			catch (Exception ) 
			{ 
                // The finally block still runs before this null is returned, so the searcher and
                // collection are disposed on failure too.
                return null;
			}
			finally
			{
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
			}            
            return list.ToArray();
		}
		/// <summary>
		/// Reads antivirus entries from root\SecurityCenter, the namespace the non-VISTA methods
		/// use. String properties are taken with ToString and no null check, so one missing value
		/// makes the whole call return null. The flags use Convert.ToBoolean, which maps a missing
		/// value to false.
		/// </summary>
		public static AntiVirusProduct[] GetAntivirusInfos()
		{
			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
            

            try
            {
                
                List<AntiVirusProduct> list = new List<AntiVirusProduct>();

    			ManagementScope scope = new ManagementScope("\\root\\SecurityCenter");
	    		ObjectQuery query = new ObjectQuery("SELECT * FROM AntiVirusProduct");
		    	managementObjectSearcher = new ManagementObjectSearcher(scope, query);
			    managementObjectCollection = managementObjectSearcher.Get();

			    AntiVirusProduct antiVirusProduct = null;
			    foreach (ManagementObject managementObject in managementObjectCollection)
			    {
				    antiVirusProduct = new AntiVirusProduct();
				    antiVirusProduct.companyName = managementObject["companyName"].ToString();
				    antiVirusProduct.displayName = managementObject["displayName"].ToString();
				    antiVirusProduct.instanceGuid = managementObject["instanceGuid"].ToString();
				    antiVirusProduct.onAccessScanningEnabled = Convert.ToBoolean(managementObject["onAccessScanningEnabled"]);
				    antiVirusProduct.productUptoDate = Convert.ToBoolean(managementObject["productUptoDate"]);
				    antiVirusProduct.versionNumber = managementObject["versionNumber"].ToString();
				    list.Add(antiVirusProduct);
                    managementObject.Dispose();
			    }
			    
                return list.ToArray();
            }
            catch (Exception )
            {
                return null;
            }
            finally
            {
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
            }

		}
		/// <summary>
		/// Follows the same pattern as GetAntivirusInfos for FirewallProduct in
		/// root\SecurityCenter. A missing string property or a query failure yields null, and a
		/// missing enabled value becomes false.
		/// </summary>
		public static FirewallProduct[] GetFirewallInfos()
		{
			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
            try
            {
                List<FirewallProduct> list = new List<FirewallProduct>();

                ManagementScope scope = new ManagementScope("\\root\\SecurityCenter");
                ObjectQuery query = new ObjectQuery("SELECT * FROM FirewallProduct");
                managementObjectSearcher = new ManagementObjectSearcher(scope, query);
                managementObjectCollection = managementObjectSearcher.Get();

                FirewallProduct firewallProduct = null;
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    firewallProduct = new FirewallProduct();
                    firewallProduct.companyName = managementObject["companyName"].ToString();
                    firewallProduct.displayName = managementObject["displayName"].ToString();
                    firewallProduct.instanceGuid = managementObject["instanceGuid"].ToString();
                    firewallProduct.enabled = Convert.ToBoolean(managementObject["enabled"]);
                    firewallProduct.versionNumber = managementObject["versionNumber"].ToString();
                    list.Add(firewallProduct);
                    managementObject.Dispose();
                }
                return list.ToArray();

            }
            catch (Exception )
            {
                return null;
            }
            finally
            {
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
            }

		}
		/// <summary>
		/// Reads AntiSpywareProduct rows from root\SecurityCenter. Only companyName may be absent,
		/// and then it stays null. displayName, instanceGuid and versionNumber are converted with
		/// ToString first, so a null among them returns null for the whole call. The WMI property
		/// productEnabled fills the enabled flag, and both flags read false when missing.
		/// </summary>
		public static AntiSpywareProduct[] GetAntiSpywareInfos()
		{
			

			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
            try
            {
                List<AntiSpywareProduct> list = new List<AntiSpywareProduct>();

                ManagementScope scope = new ManagementScope("\\root\\SecurityCenter");
                ObjectQuery query = new ObjectQuery("SELECT * FROM AntiSpywareProduct");
                managementObjectSearcher = new ManagementObjectSearcher(scope, query);
                managementObjectCollection = managementObjectSearcher.Get();

                AntiSpywareProduct antiSpywareProduct = null;
                object obj = null;
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    antiSpywareProduct = new AntiSpywareProduct();
                    obj = managementObject["companyName"];
                    if (obj != null)
                    {
                        antiSpywareProduct.companyName = obj.ToString();
                    }
                    obj = managementObject["displayName"].ToString();
                    if (obj != null)
                    {
                        antiSpywareProduct.displayName = obj.ToString();
                    }
                    obj = managementObject["instanceGuid"].ToString();
                    if (obj != null)
                    {
                        antiSpywareProduct.instanceGuid = obj.ToString();
                    }
                    obj = Convert.ToBoolean(managementObject["productEnabled"]);
                    if (obj != null)
                    {
                        antiSpywareProduct.enabled = (bool)obj;
                    }
                    obj = Convert.ToBoolean(managementObject["productUptoDate"]);
                    if (obj != null)
                    {
                        antiSpywareProduct.productUptoDate = (bool)obj;
                    }

                    obj = managementObject["versionNumber"].ToString();
                    if (obj != null)
                    {
                        antiSpywareProduct.versionNumber = obj.ToString();
                    }
                    list.Add(antiSpywareProduct);
                    managementObject.Dispose();
                }

                return list.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
            }

		}
		/// <summary>
		/// The firewall counterpart of GetAntivirusInfosVISTA reads root\SecurityCenter2 and tags
		/// each entry "FirewallProduct". Missing properties keep their defaults, and any failure
		/// returns null.
		/// </summary>
		public static VistaSecurityProductInfos[] GetFirewallInfosVISTA()
		{

			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
            try
            {
                ManagementScope scope = new ManagementScope("\\root\\SecurityCenter2");
                ObjectQuery query = new ObjectQuery("SELECT * FROM FirewallProduct");
                managementObjectSearcher = new ManagementObjectSearcher(scope, query);
                managementObjectCollection = managementObjectSearcher.Get();
                List<VistaSecurityProductInfos> list = new List<VistaSecurityProductInfos>();

                VistaSecurityProductInfos vistaSecurityProductInfos = null;
                object obj = null;
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    vistaSecurityProductInfos = new VistaSecurityProductInfos();
                    vistaSecurityProductInfos.Type = "FirewallProduct";

                    obj = managementObject["displayName"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.displayName = obj.ToString();
                    }

                    obj = managementObject["instanceGUID"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.instanceGUID = new Guid(obj.ToString());
                    }

                    obj = managementObject["pathToSignedProductExe"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.pathToSignedProductExe = obj.ToString();
                    }

                    obj = managementObject["pathToSignedReportingExe"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.pathToSignedReportExe = obj.ToString();
                    }

                    obj = managementObject["productState"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.productState = Convert.ToUInt32(obj);
                    }
                    list.Add(vistaSecurityProductInfos);
                    managementObject.Dispose();
                }

                return list.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
            }

		}
		/// <summary>
		/// The anti-spyware counterpart of GetAntivirusInfosVISTA tags entries "AntiSpyware" rather
		/// than the WMI class name used by the other two. Callers that compare Type must match
		/// these exact strings.
		/// </summary>
		public static VistaSecurityProductInfos[] GetAntiSpywareVISTA()
		{
            

			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
            try
            {
                ManagementScope scope = new ManagementScope("\\root\\SecurityCenter2");
                ObjectQuery query = new ObjectQuery("SELECT * FROM AntiSpywareProduct");
                managementObjectSearcher = new ManagementObjectSearcher(scope, query);
                managementObjectCollection = managementObjectSearcher.Get();
                List<VistaSecurityProductInfos> list = new List<VistaSecurityProductInfos>();
                VistaSecurityProductInfos vistaSecurityProductInfos = null;
                object obj = null;
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    vistaSecurityProductInfos = new VistaSecurityProductInfos();
                    vistaSecurityProductInfos.Type = "AntiSpyware";
                    obj = managementObject["displayName"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.displayName = obj.ToString();
                    }

                    obj = managementObject["instanceGUID"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.instanceGUID = new Guid(obj.ToString());
                    }

                    obj = managementObject["pathToSignedProductExe"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.pathToSignedProductExe = obj.ToString();
                    }

                    obj = managementObject["pathToSignedReportingExe"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.pathToSignedReportExe = obj.ToString();
                    }

                    obj = managementObject["productState"];
                    if (obj != null)
                    {
                        vistaSecurityProductInfos.productState = Convert.ToUInt32(obj);
                    }

                    list.Add(vistaSecurityProductInfos);
                    managementObject.Dispose();
                }
                return list.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
            }
		}
		/// <summary>
		/// Returns the Win32_Service rows whose Name equals Shortname, an empty array for an
		/// unknown name, or null on any failure. Shortname is escaped before it goes inside the
		/// quoted WQL literal, so a quote or backslash in it stays part of the name.
		/// </summary>
		public static WMIWin32_Service[] GetServiceInfos(string Shortname)
		{
            ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
			try
			{
				ManagementScope scope = new ManagementScope("\\root\\Cimv2");
				ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_Service where Name='" + SystemInfos.EscapeWqlString(Shortname) + "'");
				managementObjectSearcher = new ManagementObjectSearcher(scope, query);
				managementObjectCollection = managementObjectSearcher.Get();
				List<WMIWin32_Service> list = new List<WMIWin32_Service>();
				WMIWin32_Service wmiwin32_Service = null;
				object obj = null;
				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					wmiwin32_Service = new WMIWin32_Service();
					obj = managementObject["Description"];
					if (obj != null)
					{
						wmiwin32_Service.Description = obj.ToString();
					}
					obj = managementObject["DisplayName"];
					if (obj != null)
					{
						wmiwin32_Service.DisplayName = obj.ToString();
					}
					obj = managementObject["Name"];
					if (obj != null)
					{
						wmiwin32_Service.Name = obj.ToString();
					}
					obj = managementObject["Started"];
					if (obj != null)
					{
						// Started is unboxed directly, so the value must be a boxed bool; any
						// other type throws and the call returns null.
						wmiwin32_Service.Started = (bool)obj;
					}
					// A missing StartMode leaves the enum at its default, Unknown, which is its
					// first member. Unmatched strings are set to Unknown explicitly.
					obj = managementObject["StartMode"];
					if (obj != null)
					{
						string text = obj.ToString();
						switch (text)
						{
						case "Boot":
							wmiwin32_Service.StartMode = WMIWIN32_Service_StartMode.Boot;
							break;
						case "System":
							wmiwin32_Service.StartMode = WMIWIN32_Service_StartMode.System;
							break;
						case "Auto":
							wmiwin32_Service.StartMode = WMIWIN32_Service_StartMode.Auto;
							break;
						case "Manual":
							wmiwin32_Service.StartMode = WMIWIN32_Service_StartMode.Manual;
							break;
						case "Disabled":
							wmiwin32_Service.StartMode = WMIWIN32_Service_StartMode.Disabled;
							break;
						default:
							wmiwin32_Service.StartMode = WMIWIN32_Service_StartMode.Unknown;
							break;
						}
					}
					// State text must match the WMI spelling with its space, e.g. "Stop Pending"
					// maps to Stop_Pending; a missing value stays Unknown.
					obj = managementObject["State"];
					if (obj != null)
					{
						string text2 = obj.ToString();
						switch (text2)
						{
						case "Continue Pending":
							wmiwin32_Service.State = WMIWIN32_Service_State.Continue_Pending;
							break;
						case "Pause Pending":
							wmiwin32_Service.State = WMIWIN32_Service_State.Pause_Pending;
							break;
						case "Paused":
							wmiwin32_Service.State = WMIWIN32_Service_State.Paused;
							break;
						case "Running":
							wmiwin32_Service.State = WMIWIN32_Service_State.Running;
							break;
						case "Start Pending":
							wmiwin32_Service.State = WMIWIN32_Service_State.Start_Pending;
							break;
						case "Stop Pending":
							wmiwin32_Service.State = WMIWIN32_Service_State.Stop_Pending;
							break;
						case "Stopped":
							wmiwin32_Service.State = WMIWIN32_Service_State.Stopped;
							break;
						default:
							wmiwin32_Service.State = WMIWIN32_Service_State.Unknown;
							break;
						}
					}
					list.Add(wmiwin32_Service);
                    managementObject.Dispose();
				}

                return list.ToArray();
			}
			catch (Exception )
			{
                return null;
			}
			finally
			{
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
			}
			
		}
		/// <summary>
		/// Lists logical disks whose DriveType is 4, the Win32_LogicalDisk value for network
		/// drives, with sizes formatted by Convert2MemorySpace. Returns null on any failure and an
		/// empty array when there are none.
		/// </summary>
		public static LogicalDiskInfo[] GetRemoteShareInfo()
		{

			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
            try
			{
                List<LogicalDiskInfo> list = new List<LogicalDiskInfo>();

                ManagementScope scope = new ManagementScope("\\root\\cimv2");
                ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_LogicalDisk where DriveType='4'");
                managementObjectSearcher = new ManagementObjectSearcher(scope, query);
                managementObjectCollection = managementObjectSearcher.Get();

                object obj = null;
                LogicalDiskInfo logicalDiskInfo = null;
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    logicalDiskInfo = new LogicalDiskInfo();

                    obj = managementObject["DeviceID"];
                    if (obj != null)
                    {
                        logicalDiskInfo._sDeviceID = obj.ToString();
                    }
                    obj = managementObject["DriveType"];
                    if (obj != null)
                    {
                        // Enum.Parse accepts the numeric text "4" and yields the member with that
                        // value even if the enum has no name for it; true makes name matching
                        // case-insensitive.
                        logicalDiskInfo._sDriveType = (LogicalDiskInfo_DiskType)Enum.Parse(typeof(LogicalDiskInfo_DiskType), obj.ToString(), true);
                    }
                    obj = managementObject["FreeSpace"];
                    if (obj != null)
                    {
                        logicalDiskInfo._sFreeSpace = SystemInfos.Convert2MemorySpace(Convert.ToUInt64(obj), false);
                    }
                    obj = managementObject["Size"];
                    if (obj != null)
                    {
                        logicalDiskInfo._sSize = SystemInfos.Convert2MemorySpace(Convert.ToUInt64(obj), false);
                    }
                    obj = managementObject["Providername"];
                    if (obj != null)
                    {
                        logicalDiskInfo._sProvidername = obj.ToString();
                    }
                    list.Add(logicalDiskInfo);
                    managementObject.Dispose();
                }
                return list.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
			finally
			{
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
			}
		}
		/// <summary>
		/// Returns the CurrentLevel of Internet Explorer zones 1 to 4 from HKCU, one entry per zone
		/// at index zone − 1; zone 0 is not read. Example: zone 3 holding 69632 sets array[2] to
		/// Medium.
		/// </summary>
		public static IESecurityLevel[] GetCurrentLevel4IEZones()
		{
			IESecurityLevel[] array = new IESecurityLevel[4];
            try
            {
                for (int i = 1; i < 5; i++)
                {
                    object obj;
                    RegistryHelper.GetValueHKCU("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\" + i.ToString(), "CurrentLevel", null, out obj);
                    // A missing value becomes Undefined, and any value other than the five listed
                    // ones becomes Custom.
                    if (obj != null)
                    {
                        switch (Convert.ToInt32(obj))
                        {
                            case 65536:
                                array[i - 1] = IESecurityLevel.Very_Low;
                                break;
                            case 66816:
                                array[i - 1] = IESecurityLevel.Low;
                                break;
                            case 69632:
                                array[i - 1] = IESecurityLevel.Medium;
                                break;
                            case 70912:
                                array[i - 1] = IESecurityLevel.Medium_High;
                                break;
                            case 73728:
                                array[i - 1] = IESecurityLevel.High;
                                break;
                            default:
                                array[i - 1] = IESecurityLevel.Custom;
                                break;
                        }
                    }
                    else
                    {
                        array[i - 1] = IESecurityLevel.Undefined;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as a value Convert.ToInt32 cannot convert, discards all four
                // entries and returns null.
                return null;
            }
			return array;
		}

		/// <summary>
		/// Reads AUOptions, ScheduledInstallDay and ScheduledInstallTime from the Automatic Updates
		/// key under HKLM. Returns null when the open call gives back no key or any step throws.
		/// Otherwise each absent value leaves its field at 0.
		/// </summary>
		public static WinAutoUpdateSettings GetCurrentWindowsAutoUpdateSettings()
		{
			WinAutoUpdateSettings winAutoUpdateSettings = null;
            Microsoft.Win32.RegistryKey registryKey = null;
            try
            {
                RegistryHelper.OpenSubKeyHKLM(@"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\", 
                    Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree, out registryKey);
                if (registryKey != null)
                {
                    object obj;
                    RegistryHelper.GetValue(registryKey, "AUOptions", null, out obj);
                    winAutoUpdateSettings = new WinAutoUpdateSettings();
                    if (obj != null)
                    {
                        winAutoUpdateSettings.AUOptions = Convert.ToInt32(obj);
                    }
                    RegistryHelper.GetValue(registryKey, "ScheduledInstallDay", null, out obj);
                    if (obj != null)
                    {
                        winAutoUpdateSettings.ScheduledInstallDay = Convert.ToInt32(obj);
                    }
                    RegistryHelper.GetValue(registryKey, "ScheduledInstallTime", null, out obj);
                    if (obj != null)
                    {
                        winAutoUpdateSettings.ScheduledInstallTime = Convert.ToInt32(obj);
                    }
                }
            }
            catch (Exception )
            {
                winAutoUpdateSettings = null;
            }
            finally
            {
                // The key is closed in finally whether or not reading succeeded.
                if (registryKey != null)
                {
                    registryKey.Close();
                }
            }
			return winAutoUpdateSettings;
		}

		/// <summary>
		/// Returns the PnP device IDs of network adapters whose Name equals DeviceName, leaving out
		/// adapters without one, or null on any failure. The array is sized from the collection
		/// count and filled in enumeration order.
		/// </summary>
		public static string[] GetWMIDeviceinstanceID2DeviceName(string DeviceName)
		{
			ManagementObjectSearcher managementObjectSearcher = null;
			ManagementObjectCollection managementObjectCollection = null;
            string[] result = null;
            try
            {
                ManagementScope scope = new ManagementScope("\\root\\cimv2");
                ObjectQuery query = new ObjectQuery(
                    string.Concat(new object[]{
                        "SELECT PnpDeviceID FROM Win32_NetworkAdapter where Name='",
                        SystemInfos.EscapeWqlString(DeviceName),
                        "'",
                        "and PnPDeviceID<>null"
                    }));
                managementObjectSearcher = new ManagementObjectSearcher(scope, query);
                managementObjectCollection = managementObjectSearcher.Get();
                int num = 0;
                result = new string[managementObjectCollection.Count];
                // The using block disposes the enumerator, and each adapter object is disposed
                // after its ID is copied.
                using (ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = managementObjectCollection.GetEnumerator())
                {
                    while (managementObjectEnumerator.MoveNext())
                    {
                        ManagementObject managementObject = (ManagementObject)managementObjectEnumerator.Current;
                        result[num] = managementObject["PnpDeviceID"].ToString();
                        num++;
                        managementObject.Dispose();
                    }
                }
                return result;
            }
			catch (Exception )
			{
                return null;
			}
			finally
			{
                if (managementObjectSearcher != null)
                {
                    managementObjectSearcher.Dispose();
                    managementObjectSearcher = null;
                }
                if (managementObjectCollection != null)
                {
                    managementObjectCollection.Dispose();
                    managementObjectCollection = null;
                }
			}
		}
		/// <summary>
		/// Formats a byte count with a 1024 step per unit and the de-DE number format with group
		/// separators removed, so the decimal separator is a comma. Below 1024 the exact count is
		/// shown in B. Otherwise the value is divided by 1024 until it drops under 1000 and is
		/// shown with two decimals. Example: 1,610,612,736 → 1572864 → 1536 → 1.5 gives "1,50 GB".
		/// </summary>
		public static string Convert2MemorySpace(ulong iBytes,bool osVistaohneSP_RAM)
		{
			// decimal keeps the repeated divisions by 1024 exact before the final conversion to
			// double for formatting.
			decimal bytes = iBytes;
			string text = "";
			string text2 = string.Empty;
			// num counts units starting at 1 for bytes; each division moves it to the next unit in
			// the switch below.
			int num = 1;
            double tempVar;
            // A new CultureInfo is created so its NumberFormat can be changed; clearing
            // NumberGroupSeparator prints 4096 as "4096" instead of "4.096".
            System.Globalization.NumberFormatInfo info = new System.Globalization.CultureInfo("de-DE", false).NumberFormat;
            info.NumberGroupSeparator = "";
            // Values from 1000 to 1023 stay in bytes, e.g. 1000 gives "1000 B".
            if (bytes < 1024m)
            {
                tempVar = decimal.ToDouble(bytes);
                text = tempVar.ToString("N0",info);
            }
            else
            {
                do
                {
                    bytes /= 1024;
                    num++;
                    // With the Vista flag, division continues only while the value is at least
                    // 1,024,000, and the result is then printed as a whole number. So 536,870,912
                    // bytes show as "524288 KB" and 4,294,967,296 bytes as "4096 MB".
                    if (osVistaohneSP_RAM)
                    {
                        // continue jumps to the while test, which holds here because the value is
                        // at least 1000, so the loop divides again.
                        if (bytes >= 1024000)
                            continue;
                        tempVar = decimal.ToDouble(bytes);
                        text = tempVar.ToString("N0", info);
                        break;
                    }
                    if (bytes >= 1000)
                        continue;
                    tempVar = decimal.ToDouble(bytes);
                    // N2 rounds to two decimals, so a value just under 1000 such as 999.996 prints
                    // as "1000,00" in the current unit.
                    text = tempVar.ToString("N2", info);
                    break;
                   
                }
                while (bytes >= 1000);
            }
			// Values up to the ulong maximum end at EB, num 7; any count without a case gives an
			// empty unit.
			switch (num)
			{
			case 1:
				text2 = "B";
				break;
			case 2:
				text2 = "KB";
				break;
			case 3:
				text2 = "MB";
				break;
			case 4:
				text2 = "GB";
				break;
			case 5:
				text2 = "TB";
				break;
			case 6:
				text2 = "PB";
				break;
			case 7:
				text2 = "EB";
				break;
			case 8:
				text2 = "ZB";
				break;
			default:
				text2 = "";
				break;
			}

			// Number and unit are always joined by one space, so an empty unit leaves the result
			// ending in that space.
			return text + " " + text2;
		}
		/// <summary>
		/// Prepares a value for a single-quoted WQL literal by doubling backslashes and putting a
		/// backslash before each quote; null stays null. Backslashes are handled first so the ones
		/// added before quotes are not doubled again: O'B\x becomes O\'B\\x.
		/// </summary>
		private static string EscapeWqlString(string value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}
		/// <summary>
		/// The compiler drops calls to this method, along with evaluation of their arguments,
		/// unless DEBUGOUT is defined; the prefix marks where each message came from.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUGOUT")]
		private static void Debugout(string str)
		{
			OutputHelper.WriteLine("WMI: SystemInfos: " + str);
		}
	}
}
