/*
 * Relays a base ipw50j connection's callbacks to an optional ipw50s listener. The constructor
 * keeps the listener when the first argument is one, then passes 514 to ag and swallows any
 * ipw50ax, so construction does not fail. The accessor pairs wrap the base j/e and l/h members,
 * and the overrides forward codes, messages or byte blocks to the listener.
 */
namespace nsoftware.core
{
  using System;
  using j2cs;

  internal class ipw50a2 : ipw50j
  {
        internal const int ago = 514;
    private ipw50s listener  = null;
        public ipw50a2(Object A_0, Object A_1) : base(A_1)
        {
            // When A_0 is not an ipw50s, the listener stays null and each override below skips its
            // listener call.
            if (A_0 is ipw50s) listener = (ipw50s)(A_0);
            try
            {
                this.ag(514);
                return;
            }
            catch (ipw50ax)
            {
                return;
            }
        }

    public ipw50v a ()
    {
            ipw50v result = this.j();
        return result;
    }

    public void b (ipw50v A_0)
        {
            // If the value from b() reports d() of 0, A_0 is stored through a (h) as well as
            // through e, so both hold the same value.
            if(this.b().d() == 0)
            {
        this.a(A_0);
            }
            this.e(A_0);
        return;
    }

    public ipw50v b ()
    {
            ipw50v result = this.l();
        return result;
    }

    public void a (ipw50v A_0)
    {
            this.h(A_0);
        return;
    }

    public override void c (ipw50ax A_0)
    {
            base.c(A_0);
            if(this.listener != null)
            {
        if(A_0 != null)
        {
            this.listener.a(A_0.b(), A_0.c());
        }
        else
        {
            // A null error is reported to the listener as code 0 with "OK".
            this.listener.a(0, ipw50v.a("OK"));
        }
            }
            
        return;
    }

    public override void b (ipw50ax A_0)
    {
            base.b(A_0);
            if(this.listener != null)
            {
        if(A_0 != null)
        {
            this.listener.b(A_0.b(), A_0.c());
        }
        else
        {
            this.listener.b(0, ipw50v.a("OK"));
        }
            }
            
        return;
    }

    /// <summary>
    /// The byte callbacks cross over: c goes to listener.b and b goes to listener.a.
    /// </summary>
    public override void c (byte[] A_0, bool A_1)
    {
        if(this.listener != null)
            {
                this.listener.b(A_0, A_1);
            }
            
    }

    public override void b (byte[] A_0, bool A_1)
    {
        if(this.listener != null)
            {
                this.listener.a(A_0, A_1);
            }
            
    }

    public override void a (ipw50ax A_0)
    {
            if(this.listener != null)
            {
        this.listener.c(A_0.b(), A_0.c());
            }
            
    }

  }  

}
