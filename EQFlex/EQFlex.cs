using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace EQFlex
{
#region EQFlm
	public class EQFlm
	{
		// Constructor
		public EQFlm()
		{
		}

		// Destructor
		~EQFlm()
		{
			if (m_InitOk)
			{
				EQDone();
			}
		}

		//----------------------------------------
		// Error handling
		//----------------------------------------
		private bool m_InitOk = false;
		private int m_ErrorCode = 0;
		public int ErrorCode { get { return m_ErrorCode; } }
		
		private string m_ErrorStr = "";
		public string ErrorStr { get { return m_ErrorStr; } }

		// Get last error message
		//
		private void GetError()
		{
			StringBuilder errStr = new StringBuilder(1024);

			m_ErrorCode = EQFlmDll.EQGetLastErrorMsg(errStr, 1024);
			m_ErrorStr = errStr.ToString();
		}

		// Check if Init is called
		private bool CheckInit()
		{
			if (m_InitOk)
			{
				return true;
			}

			m_ErrorCode = 1;
			m_ErrorStr = "EQFlex is not initalized";
			return false;
		}

        // Indicates the license server was dead last time EQCheckout was called
        public bool GetLicenseServerDead()
        {
            return (EQFlmDll.EQGetLicenseServerDead() != 0);
        }

		//----------------------------------------
		// Init/Done
		//----------------------------------------
		
		// Initialize EQLm
		// 
		// Parameters
		//		LicPath:		Path of license file
		// Return value
		//			True if the operation succeeded, false otherwise.
		//
		public bool EQInit(string LicPath)
		{
			if (m_InitOk)
				return true;	// Already called

			m_ErrorCode = EQFlmDll.EQInit(LicPath);
			if (m_ErrorCode == 0)
			{
				m_InitOk = true;		// Init OK
			}
			else
			{
				GetError();	// Init failed, get the error message
			}

			return m_InitOk;
		}

		// Finalize EQLm
		//
		public void EQDone()
		{
			if (!m_InitOk)
				return;

			EQFlmDll.EQDone();
			m_InitOk = false;
		}

		//----------------------------------------
		// License server control
		//----------------------------------------

		// Check license.
		//
		// Parameters
		//		FeatureName:		Feature name
		//		Count:				The number of tokens ( must be -1 for the seat license )
		// Return value
		//			True if the operation succeeded, false otherwise.
		//
		public bool EQCheck(string FeatureName, int Count)
		{
			if (!CheckInit())
				return false;		// Not initialized

			int ret = EQFlmDll.EQCheck(FeatureName, Count);
			if (ret == 0)
			{
				return true;
			}

			GetError();
			return false;
		}

		// Check out a token in license server
		//
		// Parameters
		//		FeatureName:		Feature name
		//		Count:				The number of tokens ( must be -1 for the seat license )
		// Return value
		//			True if the operation succeeded, false otherwise.
		//
		public bool EQCheckout(string FeatureName, int Count)
		{
			if (!CheckInit())
				return false;		// Not initialized

			int ret = EQFlmDll.EQCheckout(FeatureName, Count);
			if (ret == 0)
			{
				return true;
			}

			GetError();
			return false;
		}

		// Check in a token in license server
		//
		// Parameters
		//		FeatureName:		Feature name
		// Return value
		//			True if the operation succeeded, false otherwise.
		//
		public bool EQCheckin(string FeatureName)
		{
			if (!CheckInit())
				return false;		// Not initialized

			int ret = EQFlmDll.EQCheckin(FeatureName);
			if (ret == 0)
			{
				return true;
			}

			GetError();
			return false;
		}

		// Get feature status
		//
		// Parameters
		//		FeatureName:		Feature name
		//		Issued:				The number of tokens available
		//		Used:				The number of tokens in use
		//		User:				The number of users using the features
		//		UserList:			A collection of users using the features
		// Return value
		//			True if the operation succeeded, false otherwise.
		//
		public bool EQGetStatus(string FeatureName, ref int Issued, ref int Used, ref int User, ref System.Collections.Specialized.StringCollection UserList)
		{
			if (!CheckInit())
				return false;		// Not initialized

			int ret = EQFlmDll.EQGetStatus(FeatureName, ref Issued, ref Used, ref User);
			if (ret == 0 && UserList != null)
			{
				UserList.Clear();
				StringBuilder UserName = new StringBuilder(1024);
				for (int i = 0; i < User; ++i)
				{
					ret = EQFlmDll.EQGetUser(i, UserName, 1024);
					if (ret != 0)
					{
						break;
					}
					UserList.Add(UserName.ToString());
				}
			}

			if (ret == 0)
			{
				return true;
			}

			GetError();
			return false;
		}

		// Get feature name list
		//
		// Parameters
		//		FeatureList:	A collection of features
		// Return value
		//			True if the operation succeeded, false otherwise.
		//
		public bool EQGetFeatureList(ref System.Collections.Specialized.StringCollection FeatureList)
		{
			if (!CheckInit())
				return false;		// Not initialized
			
			int FeatureCount = 0;
			int ret = EQFlmDll.EQGetFeatureCount(ref FeatureCount);
			if (ret == 0 && FeatureList != null)
			{
				FeatureList.Clear();
				StringBuilder FeatureName = new StringBuilder(100);
				for (int i = 0; i < FeatureCount; ++i)
				{
					ret = EQFlmDll.EQGetFeature(i, FeatureName, 100);
					if (ret != 0)
					{
						break;
					}
					FeatureList.Add(FeatureName.ToString());
				}
			}

			if (ret == 0)
			{
				return true;
			}

			GetError();
			return false;
		}

        //----------------------------------------
        //
        // FlexLM license file control interfaces
        //
        //----------------------------------------

        // Get license server from registry
        public string GetLicenseServer()
        {
            string KeyName = "Software\\FLEXlm License Manager";
            RegistryKey GNUKey = Registry.LocalMachine.CreateSubKey(KeyName);
            string Value;

            Value = GNUKey.GetValue("EQFLM_LICENSE_FILE") as string;

            return Value;
        }

        // Store license server to registry
        public bool SetLicenseServer(string Value)
        {
            bool bResult;
            string KeyName = "Software\\FLEXlm License Manager";

            try
            {
                RegistryKey GNUKey = Registry.LocalMachine.CreateSubKey(KeyName);

                GNUKey.SetValue("EQFLM_LICENSE_FILE", Value);

                GNUKey.Close();

                bResult = true;
            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

		//////////////////////////////////////////////////////
		/// <summary>
		/// Gets the vendor string from the license manager.
		/// </summary>
		/// <returns>
		///		The vendor string.
		///	</returns>
		public string EQGetVendorString(
			)
		{
			//
			// Define a buffer for the result string.
			//
			StringBuilder		strBuffer	= new StringBuilder( 1000 ); 

			//
			// Call the main API here ...
			//
			EQFlmDll.EQGetVendorString( strBuffer ) ;

			//
			// Return the result string...
			//
			return strBuffer.ToString() ;
		}
	}
#endregion

#region EQFlmDll
	// EQFlmDll
	//
	class EQFlmDll
	{
		private const string DllName = "EQFlexDll.dll";
		//----------------------------------------
		// Init/Done
		//----------------------------------------
		
		// Initialize license server control
		//
		// Parameters
		//		LicPath:		Path of '.lic' 
		//					( May be multiple paths and files separated by ':' or ';' )
		// Return value
		//			0 for success, non-zero otherwise
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQInit(string LicPath);

		// Finalize license server control
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQDone();

		//----------------------------------------
		// License server control
		//----------------------------------------

		// Check license.
		//
		// Parameters
		//		FeatureName:		Feature name
		//		Count:				The number of tokens ( must be -1 for the seat license )
		// Return value
		//			0 for success, non-zero otherwise
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQCheck(string FeatureName, int Count);

		// Check out a token in license server
		//
		// Parameters
		//		FeatureName:		Feature name
		//		Count:				The number of tokens ( must be -1 for the seat license )
		// Return value
		//			0 for success, non-zero otherwise
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQCheckout(string FeatureName, int Count);

		// Check in a token in license server
		//
		// Parameters
		//		FeatureName:		Feature name
		// Return value
		//			0 for success, non-zero otherwise
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQCheckin(string FeatureName);

		// Get error status and error message
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQGetLastErrorMsg(StringBuilder ErrorStr, uint nSize);

		// Get feature status
		//
		// Parameters
		//		FeatureName:		Feature name
		//		Issued:				The number of tokens available
		//		Used:				The number of tokens in use
		//		User:				The number of users using the features
		// Return value
		//			0 for success, non-zero otherwise
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQGetStatus(string FeatureName, ref int Issued, ref int Used, ref int UserCount);

		// Get user name
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQGetUser(int Index, StringBuilder User, uint nSize);

		// Get feature count
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQGetFeatureCount(ref int FeatureCount);

		// Get feature name
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQGetFeature(int Index, StringBuilder FeatureName, uint nSize);

        // Get the state of the last EQCheckout
        [DllImport(EQFlmDll.DllName, CharSet = CharSet.Ansi)]
        public static extern int EQGetLicenseServerDead();

		//
		// Get Vendor String
		//
		[DllImport(EQFlmDll.DllName, CharSet=CharSet.Ansi)]
		public static extern int EQGetVendorString(StringBuilder vendorString);
	}
#endregion
}
