/*
 * State records for the Rabbit stream cipher: each instance keeps eight-word working, counter and
 * key arrays plus a carry byte, and a context pairs two such instances.
 */
namespace SBRabbit
{
	public struct Rabbit_Context
	{
		public Rabbit_Instance Rabbit;
		public Rabbit_Instance Rabbit_Master;
		
		public Rabbit_Context()
		{
			this.Rabbit = new SBRabbit.Rabbit_Instance();
			this.Rabbit_Master = new SBRabbit.Rabbit_Instance();
		}
	}
	
	public struct Rabbit_Instance
	{
		public uint[] WorkingState;
		public uint[] CounterState;
		public uint[] KeyState;
		public byte Carry;

        public Rabbit_Instance()
		{
			WorkingState = new uint[8];
			CounterState = new uint[8];
			KeyState = new uint[8];
		}
	}

}
