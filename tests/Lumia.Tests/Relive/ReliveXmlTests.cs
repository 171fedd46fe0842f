using System.Globalization;
using System.Text;
using System.Xml;
using Lumia.Relive.Xml;
using Xunit;

namespace Lumia.Tests.Relive
{
    public class ReliveXmlTests
    {
        private static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        [Fact]
        public void ASequenceReadsBackWithItsScenesInOrder_AndItsNumbersInTheInvariantCulture()
        {
            // The second scene lists image before backgroundImage, so order inside a scene must
            // not matter.
            var xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<relive timelineType=\"Rotate\">" +
                "<scene duration=\"400\"><backgroundImage id=\"0.jpg\"/>" +
                "<image id=\"1.jpg\"><transition opacityFrom=\"1\" opacityTo=\"0.25\"/></image></scene>" +
                "<scene duration=\"1200\"><image id=\"2.jpg\"/><backgroundImage id=\"1.jpg\"/></scene>" +
                "</relive>";

            // Under a culture with a decimal comma, "0.25" must still read as a quarter.
            CultureInfo previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            ReliveSequence sequence;
            try
            {
                sequence = ReliveXml.Read(Bytes(xml));
            }
            finally
            {
                // Restored in finally, so a failure cannot leave the German culture on this thread
                // for later tests.
                CultureInfo.CurrentCulture = previous;
            }

            Assert.Equal(TimelineType.Rotate, sequence.m_timelineType);
            Assert.Equal(2, sequence.m_scenes.Count);
            Scene first = sequence.m_scenes[0];
            Assert.Equal(400u, first.m_duration);
            Assert.Equal("0.jpg", first.m_backgroundImage.m_id);
            Assert.Equal("1.jpg", first.m_image.m_id);
            Assert.Equal(1f, first.m_image.m_transition.m_opacityFrom);
            Assert.Equal(0.25f, first.m_image.m_transition.m_opacityTo);
            Assert.Null(first.m_backgroundImage.m_transition);
            Scene second = sequence.m_scenes[1];
            Assert.Equal(1200u, second.m_duration);
            Assert.Equal("1.jpg", second.m_backgroundImage.m_id);
            Assert.Equal("2.jpg", second.m_image.m_id);
            Assert.Null(second.m_image.m_transition);
            Assert.Equal(TimelineType.Once,
                ReliveXml.Read(Bytes("<relive timelineType=\"Once\"><scene duration=\"1\"><backgroundImage id=\"a\"/><image id=\"b\"/></scene></relive>")).m_timelineType);
        }

        /// <summary>
        /// Rejected, in turn: an unclosed document, a wrong root, no scenes, a numeric
        /// timelineType, zero or negative duration, no background, an empty id, two images, a comma
        /// decimal, NaN opacity, and a transition without opacityFrom.
        /// </summary>
        [Theory]
        [InlineData("<relive timelineType=\"Rotate\"><scene duration=\"400\">")]
        [InlineData("<sequence timelineType=\"Rotate\"><scene duration=\"4\"><backgroundImage id=\"a\"/><image id=\"b\"/></scene></sequence>")]
        [InlineData("<relive timelineType=\"Rotate\"></relive>")]
        [InlineData("<relive timelineType=\"1\"><scene duration=\"4\"><backgroundImage id=\"a\"/><image id=\"b\"/></scene></relive>")]
        [InlineData("<relive timelineType=\"Rotate\"><scene duration=\"0\"><backgroundImage id=\"a\"/><image id=\"b\"/></scene></relive>")]
        [InlineData("<relive timelineType=\"Rotate\"><scene duration=\"-4\"><backgroundImage id=\"a\"/><image id=\"b\"/></scene></relive>")]
        [InlineData("<relive timelineType=\"Rotate\"><scene duration=\"4\"><image id=\"b\"/></scene></relive>")]
        [InlineData("<relive timelineType=\"Rotate\"><scene duration=\"4\"><backgroundImage id=\"a\"/><image id=\"\"/></scene></relive>")]
        [InlineData("<relive timelineType=\"Rotate\"><scene duration=\"4\"><backgroundImage id=\"a\"/><image id=\"b\"/><image id=\"c\"/></scene></relive>")]
        [InlineData("<relive timelineType=\"Rotate\"><scene duration=\"4\"><backgroundImage id=\"a\"/><image id=\"b\"><transition opacityFrom=\"0,5\" opacityTo=\"1\"/></image></scene></relive>")]
        [InlineData("<relive timelineType=\"Rotate\"><scene duration=\"4\"><backgroundImage id=\"a\"/><image id=\"b\"><transition opacityFrom=\"NaN\" opacityTo=\"1\"/></image></scene></relive>")]
        [InlineData("<relive timelineType=\"Rotate\"><scene duration=\"4\"><backgroundImage id=\"a\"/><image id=\"b\"><transition opacityTo=\"1\"/></image></scene></relive>")]
        public void AMalformedOrIncompleteDocumentIsRejected(string xml)
        {
            // Assert.Throws needs exactly XmlException; any other exception type from the reader
            // fails the case.
            Assert.Throws<XmlException>(() => ReliveXml.Read(Bytes(xml)));
        }
    }
}
