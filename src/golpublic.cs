using System;
using System.Net.Sockets;
using System.Xml;

namespace PocketPDA
{
	/// <summary>
	/// The program's globals: the connection to the POS server and the settings it is made from,
	/// read from sysconfig.xml in the working folder.
	/// </summary>
	public class golpublic
	{
		public static Socket sockclient;			//POS服务器连接
		public static string golserverIP;			//服务器地址
		public static string golport;				//服务器端口
		public static string golposid;				//本机PDA编号

		//读取服务器设置
		public static void setServerIP()
		{
			XmlDocument xdoc=new XmlDocument();
			xdoc.XmlResolver=null;
			xdoc.Load("sysconfig.xml");
			golserverIP=xdoc.SelectSingleNode("config/serverIP").InnerText;
			golport=xdoc.SelectSingleNode("config/port").InnerText;
			golposid=xdoc.SelectSingleNode("config/posid").InnerText;
		}

		//新建连接
		public static void setsockclient()
		{
			sockclient=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
		}
	}
}
