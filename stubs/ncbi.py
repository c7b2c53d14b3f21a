#!/usr/bin/env python3
"""Stand-in for the three NCBI pages that GeneFinder2 reads: the Map Viewer gene list
(/mapview/maps.cgi), the Entrez gene table (/entrez/query.fcgi) and the protein FASTA
(/entrez/viewer.fcgi). Every reply is built from genes.tsv beside this file. It serves
127.0.0.1 on the port given as its argument (default 8081); point the program at it with
http_proxy=http://127.0.0.1:PORT. It routes on the path whatever the host, so the URLs in
the program stay as written. Other pages answer 404.
"""
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "genes.tsv")
FIELDS = ["taxon", "chromosome", "position", "uid", "symbol", "coding", "accession", "exons", "protein"]


def load_genes():
    with open(DATA) as f:
        return [dict(zip(FIELDS, line.rstrip("\n").split("\t"))) for line in f if not line.startswith("#")]


def gene_list(query):
    """Map Viewer text table: one row a line, genes of the taxon and chromosome inside START..END."""
    span = re.match(r"default\[(\d+):(\d+)\]", query.get("MAPS", [""])[0])
    if not span:
        return None
    start, end = int(span.group(1)), int(span.group(2))
    rows = []
    for g in load_genes():
        if g["taxon"] != query.get("TAXID", [""])[0] or g["chromosome"] != query.get("CHR", [""])[0]:
            continue
        if not start <= int(g["position"]) <= end:
            continue
        link = "http://www.ncbi.nlm.nih.gov/entrez/query.fcgi?db=gene&cmd=retrieve&dopt=default&list_uids=" + g["uid"]
        rows.append('<tr><td ALIGN="right">%d</td><td ALIGN="right">&nbsp;&nbsp;%s</td><td>&nbsp;&nbsp;<a href="%s">%s</a></td>%s</tr>'
                    % (len(rows) + 1, g["position"], link, g["symbol"], "<td>pr</td>" if g["coding"] == "yes" else "<td>-</td>"))
    return "<html><body><table>\n" + "\n".join(rows) + "\n</table></body></html>\n"


def gene_table(query):
    """Entrez gene table: the protein link row, then one row per exon with its length in bp."""
    gene = find("uid", query.get("list_uids", [""])[0])
    if gene is None:
        return None
    lengths = [int(n) for n in gene["exons"].split(",")]
    coding = gene["accession"] or "NC_%06d" % int(gene["chromosome"])
    page = ["<html><body><table>"]
    if gene["accession"]:
        page.append('<tr><td><a href="/entrez/viewer.fcgi?val=%s&view=genbank">%s</a> length: %d aa, number of exons: %d</td></tr>'
                    % (gene["accession"], gene["accession"], len(gene["protein"]), len(lengths)))
    genomic, done = int(gene["position"]), 0
    for n in lengths:
        page.append('<tr class="exon"><td><a href="/entrez/viewer.fcgi?val=NC_%06d&from=%d&to=%d&view=genbank">%d-%d</a></td>\n'
                    '<td>&nbsp;&nbsp;%d bp</td>\n<td></td>\n'
                    '<td><a href="/entrez/viewer.fcgi?val=%s&from=%d&to=%d&view=genbank">%d-%d</a></td><td>&nbsp;&nbsp;%d bp</td></tr>'
                    % (int(gene["chromosome"]), genomic, genomic + n - 1, genomic, genomic + n - 1, n,
                       coding, done + 1, done + n, done + 1, done + n, n))
        genomic, done = genomic + n + 1000, done + n
    page.append("</table></body></html>")
    return "\n".join(page) + "\n"


def fasta(query):
    """FASTA page: a header line, then the protein sequence."""
    gene = find("accession", query.get("list_uids", [""])[0])
    if gene is None:
        return None
    sequence = gene["protein"]
    lines = [sequence[i:i + 70] for i in range(0, len(sequence), 70)]
    return ">%s %s protein\n%s\n" % (gene["accession"], gene["symbol"], "\n".join(lines))


def find(field, value):
    for g in load_genes():
        if value and g[field] == value:
            return g
    return None


PAGES = {"/mapview/maps.cgi": gene_list, "/entrez/query.fcgi": gene_table, "/entrez/viewer.fcgi": fasta}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        page = PAGES.get(url.path)
        body = page(parse_qs(url.query)) if page else None
        if body is None:
            self.send_error(404)
            return
        data = body.encode("ascii")
        self.send_response(200)
        self.send_header("Content-Type", "text/html")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8081
    HTTPServer(("127.0.0.1", port), Handler).serve_forever()
