/*
 * Defines four sealed holder classes, dLE, dLH, dLC and dLS, each with four public fields, an
 * empty constructor and no behaviour. dLH and dLS pair two ints with two strings, dLC holds one
 * int with three strings, and dLE holds four strings.
 */
using System;
using SBWebDAVClient;
using SBWebSocketClient;
using SBWebSocketServer;
using SBSMTPClient;
using SBStrUtils;
using SBUtils;
using SBPGPKeys;
using SBTSPClient;
using SBX509;
using SBJSON;
using SBASN1Tree;
using SBSocket;
using SBRandom;
using SBCryptoProv;

namespace sbx220v
{
	internal sealed class dLE
	{
		public String u;
		
		public String e;
		
		public String L;
		
		public String Q;
		
		public dLE()
		{
		}
	}
	internal sealed class dLH
	{
		public int l;
		
		public int q;
		
		public String b;
		
		public String s;
		
		public dLH()
		{
		}
	}
	internal sealed class dLC
	{
		public int u;
		
		public String eoi;
		
		public String M;
		
		public String n;
		
		public dLC()
		{
		}
	}
	internal sealed class dLS
	{
		public int b;
		
		public int s;
		
		public String p;
		
		public String i;
		
		public dLS()
		{
		}
	}
}
