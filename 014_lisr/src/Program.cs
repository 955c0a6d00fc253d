/*
 * With an argument, looks up that Reporting Services instance through WMI, trying the RS_<name>
 * namespaces for v13 down to v10 and then the fixed v9 path, and prints the PathName of the
 * configuration setting whose InstanceName matches. It exits with 0 on the first hit and 1 if
 * every version fails. With no argument, it prints the namespaces under the ReportServer root with
 * any "RS_" prefix removed, and exits with 0. Errors are swallowed in both paths, so a failure
 * shows only as missing output or exit code 1.
 */
using System;
using System.Management;

namespace lisr {
    class Program1 {
        [STAThread]
        static int Main(string[] args) {

            // Versions are tried newest first, and the first lookup that returns true ends the
            // search.
            if (args.Length > 0) {
                // modern version
                if (Sql2005(args[0], "v13", true)) {
                    return (0);
                }
                else if (Sql2005(args[0], "v12", true)) {
                    return (0);
                }
                else if (Sql2005(args[0], "v11", true)) {
                    return (0);
                }
                else if (Sql2005(args[0], "v10", true)) {
                    return (0);
                }
                else if (Sql2005(args[0], "v9", false)) {
                    return (0);
                }
            }
            else {
                // This returns 0 even when the connection or the query fails.
                listall();
                return (0);
            }
            return (1);

        }

        static void listall() {

            ManagementPath path = new ManagementPath();
            ManagementScope msr = new ManagementScope(@"root\Microsoft\SqlServer\ReportServer");
            try {
                msr.Connect();
                if (msr.IsConnected) {
                    // Each child namespace of the ReportServer root is returned, and every
                    // property value of each one is printed.
                    ObjectQuery query = new ObjectQuery("select * from __Namespace");
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(msr, query);
                    ManagementObjectCollection instances = searcher.Get();
                    ManagementObjectCollection.ManagementObjectEnumerator instanceCollection = instances.GetEnumerator();
                    string tmp;
                    while (instanceCollection.MoveNext()) {
                        foreach (PropertyData property in instanceCollection.Current.Properties) {
                            tmp = property.Value.ToString();
                            if (tmp.StartsWith("RS_", StringComparison.Ordinal)) {
                                // For example, "RS_MSSQLSERVER" becomes "MSSQLSERVER", the form
                                // Main expects as its argument.
                                tmp = tmp.Remove(0, 3);
                            }
                            Console.WriteLine(tmp);
                        }
                    }
                }
            }
            catch (SystemException e) {

            }

        }


        static bool Sql2005(String param, String v, bool modern) {

            try {
                string Namespace, Classname;
                if (!modern) {
                    Namespace = @"root\Microsoft\SqlServer\ReportServer\v9\Admin";
                    Classname = @"root\Microsoft\SqlServer\ReportServer\v9\Admin:MSReportServer_ConfigurationSetting";
                }
                else {
                    // For example, param "SQLEXPRESS" with v "v13" gives
                    // root\Microsoft\SqlServer\ReportServer\RS_SQLEXPRESS\v13\Admin.
                    Namespace = string.Format(@"root\Microsoft\SqlServer\ReportServer\RS_{0}\{1}\Admin", param, v);
                    Classname = string.Format(@"root\Microsoft\SqlServer\ReportServer\RS_{0}\{1}\Admin:MSReportServer_ConfigurationSetting", param, v);
                }

                ManagementClass CL;
                ManagementScope scope = new ManagementScope(Namespace);
                // If the namespace does not exist, this throws, the catch returns false, and Main
                // moves on to the next version.
                scope.Connect();
                CL = new ManagementClass(Classname);
                CL.Get();
                if (CL == null) { return false; }

                ManagementObjectCollection OBJ = CL.GetInstances();
                PropertyDataCollection PDC;
                string instanceName = "";
                string pathName = "";
                foreach (ManagementObject MO in OBJ) {
                    PDC = MO.Properties;
                    // Both values are reset for each object so that a previous object's values
                    // cannot cause a false match.
                    instanceName = "";
                    pathName = "";

                    // cycle the properties to get the instancename and pathname
                    foreach (PropertyData prop in PDC) {
                        if (prop.Name == "InstanceName") {
                            instanceName = prop.Value.ToString();
                        }
                        else if (prop.Name == "PathName") {
                            pathName = prop.Value.ToString();
                        }
                    }
                    // The comparison ignores case, and the first matching object's path is the one
                    // printed.
                    if (instanceName.Equals(param, StringComparison.CurrentCultureIgnoreCase)) {
                        Console.WriteLine("{0}", pathName);
                        return true;
                    }
                }

            }
            catch (Exception e) {
            }
            // This is reached when no object matches or when any step above throws.
            return false;
        }

    }
}
