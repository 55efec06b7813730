global using System;
global using System.IO;
global using System.Text;
global using System.Xml;
global using System.Xml.Serialization;
global using System.Threading;
global using System.Collections.Generic;
