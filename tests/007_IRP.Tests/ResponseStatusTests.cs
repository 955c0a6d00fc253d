using System.IO;
using System.Xml.Serialization;
using IRP.Common.Enumerator;
using Xunit;

public class ResponseStatusTests
{
    public class Reply { public ResponseStatus Status; }

    [Fact]
    public void StatusTravelsAsItsWireNumber()
    {
        var serializer = new XmlSerializer(typeof(Reply));
        var reply = (Reply)serializer.Deserialize(new StringReader("<Reply><Status>3</Status></Reply>"));
        Assert.Equal(ResponseStatus.REQUEST_FAILURE, reply.Status);

        var text = new StringWriter();
        serializer.Serialize(text, new Reply { Status = ResponseStatus.RECOVERABLE_FAILURE });
        Assert.Contains("<Status>7</Status>", text.ToString());
    }
}
