/*
 * Pages through bucket listings of objects, multipart uploads and versions, and through the parts
 * of one upload, by sending a request and parsing the XML reply. Each listing call builds its
 * query from a saved marker and stores the next marker from the reply, so the following call picks
 * up where this one stopped. ListPageAsync shares listMarker, versionMarker and lastListVariant
 * across calls, and a marker is reused only when the same variant was listed last. Compound
 * markers join two values with "<#[|]#>" and are split on that text for the next request. Helpers
 * also check bucket versioning and turn XML error bodies into exceptions.
 */
using System;
using System.Threading.Tasks;
using FtpLogging;
namespace FtpClient {
  internal abstract partial class S3ClientBase < T0, T1, T2 > : ClientBase where T0 : ClientSettings where T1 : IObjectReference where T2 : IPartInfo {
    /// <summary>
    /// With no endpointDomain this returns false at once, and with addressingStyle 4 it returns
    /// true without a request. Otherwise it asks for the versioning setting and returns true only
    /// for a Status of "Enabled", compared ignoring case.
    /// </summary>
    async private Task<bool> IsVersioningEnabledAsync() {
      if ( endpointDomain.GetLength() == 0 ) {
        return false;
      }
      if ( addressingStyle == 4 ) {
        return true;
      }
      BeginOperation( VersioningOperation );
      PrepareRequest();
      try {
        BodyBuilder path = new BodyBuilder();
        BuildBucketPath( endpointDomain.GetText(), "", false, path );
        AddQueryParam( VersioningParamName, "" );
        await  SendRequestAsync( path.GetText(), 1, "" );
        // Both steps must pass, so a missing Status element or any other value falls through to
        // false.
        if ( ( await ReadXmlValueAsync( "/VersioningConfiguration/Status" ) ) && CompareIgnoreCase( "Enabled", GetLastValue() ) == 0 ) {
          return true;
        }
      }
      catch ( Exception ) {
      }
      // Failures while sending or parsing are caught and dropped, so they are reported as
      // versioning not enabled.
      return false;
    }

    /// <summary>
    /// Acts only when the current reply holds /Error/Code. It then rebuilds requestBody from
    /// scratch with FillRequestBody and sends it again, and otherwise it does nothing.
    /// </summary>
    async private Task HandleErrorCodeAsync() {
      if ( await HasXmlValueAsync( "/Error/Code" ) ) {
        requestBody.Clear();
        FillRequestBody( requestBody );
        requestBody.Finish();
        await  SendBodyAsync( requestBody );
      }
    }

    /// <summary>
    /// Parses the text in keyBuilder as an XML error and throws OAuthException 600 with a message
    /// like "Code: Message (Details: d) (Endpoint: e)". For example, code X with message Y gives
    /// "X: Y". If parsing or reading throws, it returns quietly without raising.
    /// </summary>
    async private Task ThrowResponseErrorAsync( BodyBuilder keyBuilder ) {
      BodyBuilder messageBuilder = new BodyBuilder();
      ResetErrorState();
      try {
        responseReader.SetInput( keyBuilder.GetText() );
        await  responseReader.ParseAsync();
        ReadXmlValue( "/Error/Code" );
        messageBuilder.SetText( GetLastValue() );
        if ( await ReadXmlValueAsync( "/Error/Message" ) ) {
          messageBuilder.Append( ": " );
          messageBuilder.Append( GetLastValue() );
        }
        if ( await ReadXmlValueAsync( "/Error/Details" ) ) {
          messageBuilder.Append( " (Details: " );
          messageBuilder.Append( GetLastValue() );
          messageBuilder.AppendChar( ')' );
        }
        if ( await ReadXmlValueAsync( "/Error/Endpoint" ) ) {
          messageBuilder.AppendFormat( " (Endpoint: %s)", GetLastValue() );
        }
      }
      catch ( Exception ) {
        return;
      }

      // Reached only when every read in the try block finished.
      throw new OAuthException( 600, messageBuilder.GetText() );
    }

    async private Task ListPageAsync( int listVariant ) {
      BodyBuilder path = new BodyBuilder();
      // By operator precedence this is (variant 2 with a non-empty versionMarker) or a non-empty
      // listMarker. It is also gated on the previous call having used the same variant.
      bool resumeFromPrevious = lastListVariant == listVariant && ( listVariant == 2 && versionMarker.GetLength() > 0 || listMarker.GetLength() > 0 );
      BuildObjectPath( endpointDomain.GetText(), "", path );
      AddOptionalQueryParam( "delimiter", delimiter.GetText() );
      AddOptionalQueryParam( "prefix", prefix.GetText() );
      switch ( listVariant ) {
        case 0:
          if ( resumeFromPrevious ) {
            // List V1 resumes with "marker", and V2 resumes with the continuation token and also
            // asks for owners with list-type 2.
            AddQueryParam( useListV1 ? "marker" : ContinuationTokenParam, listMarker.GetText() );
          }
          if ( !useListV1 ) {
            AddQueryParam( "fetch-owner", "true" );
            AddQueryParamInt( "list-type", 2 );
          }
          // A zero or negative maxResults leaves the parameter out.
          AddQueryParamIf( maxResults > 0, MaxKeysParam, maxResults );
          break;
        case 1:
          if ( resumeFromPrevious ) {
            ParameterList parts = new ParameterList();
            // listMarker holds "key<#[|]#>uploadId" as written below. For example, "a<#[|]#>u1"
            // sends key marker a and upload id marker u1, and a marker with no separator is sent
            // whole as the key marker.
            SplitText( listMarker.GetText(), "<#[|]#>", parts );
            if ( parts.GetCount() > 1 ) {
              AddQueryParam( KeyMarkerParam, parts.GetItem( 0 ) );
              AddQueryParam( UploadIdMarkerParam, parts.GetItem( 1 ) );
            }
            else {
              AddQueryParam( KeyMarkerParam, listMarker.GetText() );
            }
          }
          AddQueryParamIf( maxResults > 0, MaxUploadsParam, maxResults );
          AddQueryParam( UploadsParam, "" );
          break;
        case 2:
          if ( resumeFromPrevious ) {
            ParameterList parts = new ParameterList();
            SplitText( versionMarker.GetText(), "<#[|]#>", parts );
            if ( parts.GetCount() > 1 ) {
              // addressingStyle 2 uses marker and generation-marker names, matching the
              // ListBucketResult paths read after the reply.
              AddQueryParam( addressingStyle != 2 ? KeyMarkerParam : "marker", parts.GetItem( 0 ) );
              AddQueryParam( addressingStyle != 2 ? VersionIdMarkerParam : GenerationMarkerParam, parts.GetItem( 1 ) );
            }
            else {
              AddQueryParam( addressingStyle != 2 ? KeyMarkerParam : "marker", versionMarker.GetText() );
            }
          }
          AddQueryParamIf( maxResults > 0, MaxKeysParam, maxResults );
          AddQueryParam( VersionsParam, "" );
          break;
      }
      await  SendRequestAsync( path.GetText(), 1, "" );
      // Earlier results are kept only when appending to a resumed listing of the same variant, so
      // any fresh listing starts empty.
      if ( !appendResults || lastListVariant != listVariant || !resumeFromPrevious ) {
        GetObjectList().Clear();
      }
      switch ( listVariant ) {
        case 0:
          if ( clearPrefixes ) {
            prefixes.Reset();
          }
          await  ParseObjectListAsync( "/ListBucketResult", true );
          // A false or missing IsTruncated clears the marker, and the next call then starts from
          // the beginning.
          if ( await ReadXmlValueAsync( "/ListBucketResult/IsTruncated" ) && IsTrueValue() ) {
            if ( useListV1 ) {
              if ( await ReadXmlValueAsync( "/ListBucketResult/NextMarker" ) ) {
                listMarker.SetText( GetLastValue() );
              }
              else if ( GetObjectList().Count > 0 ) {
                T1 lastItem = ( T1 ) GetObjectList()[GetObjectList().Count - 1];
                listMarker.SetText( lastItem.GetKey() );
              }
              else {
                listMarker.Clear();
              }
            }
            else {
              // NextMarker is used only when addressingStyle equals MaxEndpointKind,
              // NextContinuationToken is absent and NextMarker is present. In every other case
              // NextContinuationToken is read.
              bool useMarker = addressingStyle == MaxEndpointKind;
              if ( useMarker ) {
                useMarker = !( await HasXmlValueAsync( "/ListBucketResult/NextContinuationToken" ) );
              }
              if ( useMarker ) {
                useMarker = await HasXmlValueAsync( "/ListBucketResult/NextMarker" );
              }
              if ( useMarker ) {
                ReadXmlValue( "/ListBucketResult/NextMarker" );
              }
              else {
                ReadXmlValue( "/ListBucketResult/NextContinuationToken" );
              }
              listMarker.SetText( GetLastValue() );
            }
          }
          else {
            listMarker.Clear();
          }
          break;
        case 1:
          await  ParseObjectListAsync( "/ListMultipartUploadsResult", false );
          if ( await ReadXmlValueAsync( "/ListMultipartUploadsResult/IsTruncated" ) && IsTrueValue() ) {
            ReadXmlValue( "/ListMultipartUploadsResult/NextKeyMarker" );
            listMarker.SetText( GetLastValue() );
            listMarker.Append( "<#[|]#>" );
            ReadXmlValue( "/ListMultipartUploadsResult/NextUploadIdMarker" );
            listMarker.Append( GetLastValue() );
          }
          else {
            listMarker.Clear();
          }
          break;
        case 2:
          await  ParseObjectListAsync( addressingStyle != 2 ? "/ListVersionsResult" : "/ListBucketResult", true );
          if ( await ReadXmlValueAsync( addressingStyle != 2 ? "/ListVersionsResult/IsTruncated" : "/ListBucketResult/IsTruncated" ) && IsTrueValue() ) {
            ReadXmlValue( addressingStyle != 2 ? "/ListVersionsResult/NextKeyMarker" : "/ListBucketResult/NextMarker" );
            versionMarker.SetText( GetLastValue() );
            versionMarker.Append( "<#[|]#>" );
            ReadXmlValue( addressingStyle != 2 ? "/ListVersionsResult/NextVersionIdMarker" : "/ListBucketResult/NextGenerationMarker" );
            versionMarker.Append( GetLastValue() );
          }
          else {
            versionMarker.Clear();
          }
          break;
      }
      // Recorded last, so the next call's resume check compares against this variant.
      lastListVariant = listVariant;
    }

    /// <summary>
    /// partMarker is both input and output. When empty it marks the first page and clears
    /// queryParams. Afterwards it holds the next part number marker, or becomes empty when no pages
    /// remain.
    /// </summary>
    async private Task ListPartsPageAsync( string bucketName, string uploadId, int maxParts, BodyBuilder partMarker, ObjectList queryParams, bool includeFullMetadata ) {
      BodyBuilder path = new BodyBuilder();
      BuildObjectPath( endpointDomain.GetText(), bucketName, path );
      AddQueryParam( UploadIdParamName, uploadId );
      AddQueryParamIf( maxParts > 0, "max-parts", maxParts );
      AddOptionalQueryParam( "part-number-marker", partMarker.GetText() );
      await  SendRequestAsync( path.GetText(), 1, "" );
      if ( partMarker.GetLength() == 0 ) {
        queryParams.Clear();
      }
      await  ParsePartsAsync( queryParams, includeFullMetadata );
      if ( await ReadXmlValueAsync( "/ListPartsResult/IsTruncated" ) && IsTrueValue() ) {
        // A truncated reply without NextPartNumberMarker still clears the marker, which ends
        // paging.
        if ( await ReadXmlValueIntoAsync( "/ListPartsResult/NextPartNumberMarker", partMarker ) ) {
        }
        else {
          partMarker.Clear();
        }
      }
      else {
        partMarker.Clear();
      }
    }
  }
}
