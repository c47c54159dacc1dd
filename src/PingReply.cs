/*
 * Deserialization target for the probe reply, read as data.Ping.
 */
namespace AlriRia {
    public class PingReply {
        public DataReply data { get; set; }

        public class DataReply{
            public string Ping { get; set; }
        }
    }
}
